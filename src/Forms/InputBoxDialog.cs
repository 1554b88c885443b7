using System;
using System.Windows.Forms;

namespace Ixviren.Forms {
	public partial class InputBoxDialog : Form {
		private string formPrompt = "";
		private string formCaption = "";
		private string defaultValue = "";
		private string inputResponse = "";

		public InputBoxDialog() {
			InitializeComponent();
		}

		public string FormPrompt {
			get { return formPrompt; }
			set { formPrompt = value; lblPrompt.Text = value; }
		}

		public string FormCaption {
			get { return formCaption; }
			set { formCaption = value; Text = value; }
		}

		public string DefaultValue {
			get { return defaultValue; }
			set { defaultValue = value; txtInput.Text = value; }
		}

		// The text of the box when OK was pressed; "" when the dialog was cancelled or closed.
		public string InputResponse {
			get { return inputResponse; }
			set { inputResponse = value; }
		}

		private void btnOK_Click(object sender, EventArgs e) {
			// btnOK's DialogResult ends ShowDialog after this handler.
			inputResponse = txtInput.Text;
		}

		private void btnCancel_Click(object sender, EventArgs e) {
			inputResponse = "";
		}
	}
}
