using System;
using System.Configuration;
using System.Net.Http;
using System.Windows.Forms;
using lorlaVel.SCM.Client;

namespace LogViewer
{
	internal static class Program
	{
		/// <summary>
		/// Opens the main window on the SCM service named by the ScmServiceUrl setting.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			var scmService = new SCMService(new HttpClient(), ConfigurationManager.AppSettings["ScmServiceUrl"]);
			Application.Run(new MainForm(scmService));
		}
	}
}
