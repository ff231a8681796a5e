using System;
using Microsoft.SharePoint;
using System.IO;
using Microsoft.SharePoint.Utilities;

namespace Sysabex.SharePointColumnProtector.Features
{
	public class SCPReceiver : SPFeatureReceiver
	{
		/// <summary>
		/// Lists.asmx in the ISAPI setup folder serves the lists web service; rewriting its
		/// directive routes calls to the custom Lists class.
		/// </summary>
		private static readonly string _WebServiceDirectoryPath = SPUtility.GetGenericSetupPath("ISAPI");
		private static readonly string _ListsAsmxFilePath = _WebServiceDirectoryPath + @"\Lists.asmx";
		private static readonly string _ListsBackupAsmxFilePath = _WebServiceDirectoryPath + @"\Lists.asmx.backup";
		/// <summary>
		/// The assembly name, version and public key token must match the deployed assembly, or the
		/// service cannot load.
		/// </summary>
		private static readonly string _AsmxCustomContent = @"<%@ WebService Language=""c#"" Class=""Sysabex.SharePointColumnProtector.Business.Lists, Sysabex.SharePointColumnProtector, Version=1.0.0.0, Culture=neutral, PublicKeyToken=ffd4b6467118f878"" %>";
		private static readonly string _AsmxDefaultContent = @"<%@ WebService Language=""c#"" Class=""Microsoft.SharePoint.SoapServer.Lists,stssoap"" %>";

		/// <summary>
		/// Install and activation both register, so registering has to tolerate repeat runs.
		/// </summary>
		public override void FeatureActivated(SPFeatureReceiverProperties properties)
		{
			RegisterWebService();
		}
		public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
		{
			UnregisterWebService();
		}
		public override void FeatureInstalled(SPFeatureReceiverProperties properties)
		{
			RegisterWebService();
		}
		public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
		{
			UnregisterWebService();
		}

		private void RegisterWebService()
		{
			//Backup of the Lists.asmx file: the standard SharePoint one. This step should be done before changing the Lists.asmx file content with the custom one. (IMPORTANT)
			if (!File.Exists(_ListsBackupAsmxFilePath)) {
				// The copy is made only once, so a repeat run never overwrites the standard file
				// with the custom content.
				File.Copy(_ListsAsmxFilePath, _ListsBackupAsmxFilePath, true);
			}

			//Change the Lists.asmx file content with the custom SharePoint Column Protector Lists.asmx class.
			File.WriteAllText(_ListsAsmxFilePath, _AsmxCustomContent);
		}

		/// <summary>
		/// Writes fixed default content rather than copying the backup back, then drops the backup.
		/// </summary>
		private void UnregisterWebService()
		{
			//Restore the standard SharePoint Lists.asmx file content.
			File.WriteAllText(_ListsAsmxFilePath, _AsmxDefaultContent);

			//Remove the Lists.asmx.backup file.
			if (File.Exists(_ListsBackupAsmxFilePath)) {
				File.Delete(_ListsBackupAsmxFilePath);
			}
		}
	}
}
