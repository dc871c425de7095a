/*
 * Downloads an update into a fresh temporary file while showing progress, and reports the outcome
 * through DialogResult. The constructor wires the WebClient events, and OnLoad creates the
 * temporary file and starts the asynchronous download. The progress and completion handlers
 * re-post themselves to the UI thread with BeginInvoke before touching controls. On success the
 * caller reads FileName, while Cancel, a cancelled download, or closing mid-download yields
 * DialogResult.Cancel.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace SimplePackingDesktop
{
	public partial class UpdateDialog : Form
	{
		public string DownloadUrl { get; private set; }
		public string FileName { get; private set; }

		private readonly WebClient m_webClient = new WebClient();

		public UpdateDialog(string downloadUrl)
		{
			InitializeComponent();

			this.DownloadUrl = downloadUrl;

			m_webClient.DownloadProgressChanged += WebClientOnDownloadProgressChanged;
			m_webClient.DownloadFileCompleted += WebClientOnDownloadFileCompleted;
		}

		private void WebClientOnDownloadFileCompleted(object sender, AsyncCompletedEventArgs args)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action(() => WebClientOnDownloadFileCompleted(sender, args)));
				return;
			}

			// Only a failure that is not a cancellation shows the message; the form then closes
			// without setting DialogResult here.
			if (args.Error != null && !args.Cancelled)
			{
				MessageBox.Show(this, "Не удалось выполнить обновление автоматически.\r\nПосетите сайт https://www.product-site.example для ручной загрузки обновления", @"Ошибка", MessageBoxButtons.OK);
				Close();
			}
			else
			{
				DialogResult = args.Cancelled ? DialogResult.Cancel : DialogResult.OK;
				Close();
			}
		}

		private void WebClientOnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs args)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action(() => WebClientOnDownloadProgressChanged(sender, args)));
				return;
			}

			progressBar.Value = args.ProgressPercentage;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			this.FileName = Path.GetTempFileName();

			m_webClient.DownloadFileAsync(new Uri(this.DownloadUrl), FileName);
		}

		private void button_Cancel_Click(object sender, EventArgs e)
		{
			m_webClient.CancelAsync();
		}

		private void UpdateDialog_Load(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Handlers are detached before cancelling, so the completion event from the cancellation
		/// cannot call back into a form that is already closing.
		/// </summary>
		private void UpdateDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (m_webClient.IsBusy)
			{
				m_webClient.DownloadProgressChanged -= WebClientOnDownloadProgressChanged;
				m_webClient.DownloadFileCompleted -= WebClientOnDownloadFileCompleted;
				m_webClient.CancelAsync();
				DialogResult = DialogResult.Cancel;
			}
		}
	}
}
