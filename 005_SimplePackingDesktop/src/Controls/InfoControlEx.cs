/*
 * Shows the program details and this machine's request code, and ties the update-channel combo box
 * and update check box to Settings.Instance. Initialize reads both values from the settings. Each
 * change handler writes straight back, so assigning SelectedIndex and Checked during Initialize
 * only writes back the values just read.
 */
using System;
using System.Windows.Forms;

namespace SimplePackingDesktop.Controls {
	public partial class InfoControlEx : BaseControl {
		public InfoControlEx() {
			InitializeComponent();
		}

		public override void Deinitialize() {
		}

		public override void Initialize() {
			Utils.ChangeLanguage(this);
			tbCaption.Text = "SimplePacking Desktop";
			tbManufacturer.Text = "ООО \"Пример\" (ИНН: 0000000000)";
			tbVersion.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
			comboBox1.SelectedIndex = Settings.Instance.UpdateChannel;
			checkBox1.Checked = Settings.Instance.CheckUpdates;
			// Last, so a machine without the Windows drive id still shows the settings above.
			tbACQ.Text = Crypto.RequestCode(Utils.GetUid());
		}

		/// <summary>
		/// Copies the request code shown in tbACQ so the user can paste it elsewhere.
		/// </summary>
		private void bttnCopyToClipboard_Click(object sender, EventArgs e) {
			Clipboard.SetText(tbACQ.Text);
		}

		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e) {
			Settings.Instance.UpdateChannel = comboBox1.SelectedIndex;
		}

		private void checkBox1_CheckedChanged(object sender, EventArgs e) {
			Settings.Instance.CheckUpdates = checkBox1.Checked;
		}
	}
}
