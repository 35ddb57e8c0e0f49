using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;

namespace spacedeskVideoWallSettings
{
	/// <summary>
	/// Reads and writes the video wall settings under HKEY_LOCAL_MACHINE. The setter and delete
	/// methods catch their exceptions, so callers get no error signal from them.
	/// </summary>
	class SVUtilRegistry
    {
		/// Function Name: SVUtilRegistry
		///
		/// Utility constructor - open the videowall settings registry.
		/// Function Param: N/A
		///
		/// Function Return: N/A
		///
		public SVUtilRegistry()
		{
			// Opened writable so that the settings key is created if absent. The returned key is
			// not kept.
			RegistryKeyGet(SVConstants.SP_CONST_REGISTRY_PATH_VIDEOWALL_SETTINGS, true);
		}

	/// Function Name: PublicRegistryKeyGet
	///
	/// Return the videowall settings registry key.
	/// Function Param: string strRegPath - The videowall settings registry path.
	/// bool bWritable - The videowall settings registry is writable or not.
	///
	/// Function Return: Videowall settings registry key object.
	///
	public RegistryKey RegistryKeyGet(string strRegPath = null,
                                      bool bWritable = false)
        {
            if (null == strRegPath)
            {
                strRegPath = SVConstants.SP_CONST_REGISTRY_PATH_VIDEOWALL_SETTINGS;
            }

            RegistryKey RegKey;
            // On a 64-bit OS the 64-bit view is opened explicitly. A 32-bit process then reads the
            // same key as a 64-bit one, not the WOW64-redirected copy.
            RegistryView BaseKeyView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

            RegKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, BaseKeyView).OpenSubKey(strRegPath, bWritable);
            if (null == RegKey)
            {
                // A missing key is created only for writable requests. Read-only requests return
                // null instead.
                if (bWritable)
                {
                    RegKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, BaseKeyView).CreateSubKey(strRegPath, bWritable);
                }
            }

            return RegKey;
        }

        /// Function Name: PublicValueGet
        /// 
        /// Get the value of registry value name. 
        /// Function Param: string ValueName - The registry value name.
        /// 
        /// Function Return: The value of registry value name.
        /// 
        public object ValueGet(string ValueName)
        {
            RegistryKey RegKey;
            object ReturnValue = null;

            // The result is null when either the key or the value does not exist.
            RegKey = RegistryKeyGet();
            if (null != RegKey)
            {
                ReturnValue = RegKey.GetValue(ValueName);
                return ReturnValue;
            }

            return ReturnValue;
        }

        /// Function Name: PublicValueSet
        /// 
        /// Set the value of registry value name with specified value. 
        /// Function Param: string ValueName - The registry value name.
        /// int Value - The value to set.
        /// 
        /// Function Return: N/A
        /// 
        public void ValueSet(string ValueName, int Value)
		{
 			try
			{
				RegistryKey RegKey = RegistryKeyGet(null, true);
				if (null == RegKey)
				{
					Console.WriteLine("ValueSet failed! RegKeyVideoWallSettings is NULL. \n");
					return;
				}
				// Stored as REG_DWORD.
				RegKey.SetValue(ValueName, Value, RegistryValueKind.DWord);
			}
			catch
			{
				
			}
		}

        /// Function Name: PublicValueDelete
        /// 
        /// Delete the value of registry value name with specified value. 
        /// Function Param: string ValueName - The registry value name.
        ///
        /// Function Return: N/A
        /// 
        public void ValueDelete(string ValueName)
        {
            try
            {
                RegistryKey RegKey = RegistryKeyGet(null, true);
                if (null == RegKey)
                {
                    Console.WriteLine("ValueSet failed! RegKeyVideoWallSettings is NULL. \n");
                    return;
                }
                // Deleting a value that does not exist throws, and the catch below turns that into
                // a no-op.
                RegKey.DeleteValue(ValueName);
            }
            catch
            {

            }
        }

        /// Function Name: PublicSubKeyDelete
        ///
        /// Delete the sub key.
        /// Function Param: string SubKeyName - The sub key name of registry value name.
        ///
        /// Function Return: N/A
        ///
        public void SubKeyDelete(string SubKeyName)
        {
            try
            {
                RegistryKey RegKey = RegistryKeyGet(null, true);
                if (null == RegKey)
                {
                    Console.WriteLine("SubKeyDelete failed! RegKeyVideoWallSettings is NULL. \n");
                    return;
                }

                RegistryView BaseKeyView = Environment.Is64BitOperatingSystem ? 
                                           RegistryView.Registry64 : 
                                           RegistryView.Registry32;

                // Existence is checked first because DeleteSubKeyTree throws on a missing subkey.
                // This handle serves only that check.
                RegistryKey RegisterSubKey = 
                    RegistryKey.OpenBaseKey
                    (
                        RegistryHive.LocalMachine, BaseKeyView).OpenSubKey
                    (SVConstants.SP_CONST_REGISTRY_PATH_VIDEOWALL_SETTINGS  + 
                    @"\" + 
                    SubKeyName
                    );

                if (null != RegisterSubKey)
                {
                    RegisterSubKey.Close();
                    RegKey.DeleteSubKeyTree(SubKeyName); 
                }
            }
            catch
            {
                Console.WriteLine("SubKeyDelete failed! SubKeyName {0}. \n", SubKeyName);
            }

        }

        /// Function Name: PublicSubValueGet
        /// 
        /// Get the sub value of registry value name with specified value. 
        /// Function Param: string SubKeyName - The sub key name.
        /// string ValueName - The registry value name.
        /// 
        /// Function Return: The sub value of registry value name.
        /// 
        public object SubValueGet(string SubKeyName, 
                                  string ValueName)
        {
			try
			{
				// Null and empty names both return null without touching the registry.
				if ((null == SubKeyName) || (0 >= SubKeyName.Length))
				{
					Console.WriteLine("SubValueGet failed! SubKeyName is NULL. \n");
					return null;
				}
				

				// IsSubKeyValid appends its argument directly to the settings path, so the
				// separator has to be supplied here.
				if (true == IsSubKeyValid(@"\" + SubKeyName))
				{
					//Get sub key
					RegistryKey TargetSubKey = PrivateSubKeyGet(SubKeyName);
					if (null != TargetSubKey)
					{
						return TargetSubKey.GetValue(ValueName);
					}
				}
			}
			catch
			{
				Console.WriteLine("SubValueGet exception! \n");
			}
            return null;
        }

        /// Function Name: PublicSubValueSet
        /// 
        /// Set the sub value of registry value name with specified value. 
        /// Function Param: string SubKeyName - The sub key name.
        /// string ValueName - The registry value name.
        /// int Value - The value to set.
        /// 
        /// Function Return: N/A
        /// 
        public void SubValueSet(string SubKeyName, 
                                string ValueName, 
                                int Value)
		{
			try
			{
				// Unlike SubValueGet, this method does not reject empty names.
				if (null == SubKeyName)
				{
					Console.WriteLine("SubValueSet failed! SubKeyName is NULL. \n");
					return;
				}

				// The subkey is not created. When it is missing this is null, SetValue throws, and
				// the catch drops the write.
				RegistryKey TargetSubKey = PrivateSubKeyGet(SubKeyName);
				TargetSubKey.SetValue(ValueName, Value, RegistryValueKind.DWord);
			}
			catch
			{
				
			}
		}

        /// Function Name: PublicSubValueDelete
        /// 
        /// Delete the sub value of registry value name with specified value. 
        /// Function Param: string SubKeyName - The sub key name.
        /// string ValueName - The registry value name.
        /// 
        /// Function Return: N/A
        /// 
        public void SubValueDelete(string SubKeyName, 
                                   string ValueName)
        {
            try
            {
                if (null == SubKeyName)
                {
                    Console.WriteLine("SubValueDelete failed! SubKeyName is NULL. \n");
                    return;
                }

                RegistryKey TargetSubKey = PrivateSubKeyGet(SubKeyName);
                // A missing subkey or value throws here, and the catch drops it.
                TargetSubKey.DeleteValue(ValueName);
            }
            catch
            {

            }
        }

        /// Function Name: PublicIsSubKeyValid
        ///
        /// Check if the sub key is valid. 
        /// Function Param: string SubKeyName - The sub key name.
        /// 
        /// Function Return: true if sub key is valid;
        ///                  false if sub key is invalid.
        ///
        public bool IsSubKeyValid(string SubKeyName)
        {
			try
			{
				if (null == SubKeyName)
				{
					Console.WriteLine("IsSubKeyValid failed! SubKeyName is NULL. \n");
					return false;
				}

				RegistryView BaseKeyView = Environment.Is64BitOperatingSystem ?
										   RegistryView.Registry64 :
										   RegistryView.Registry32;

				// SubKeyName must start with a backslash, since it is concatenated directly onto
				// the settings path.
				RegistryKey TargetSubKey =
					RegistryKey.OpenBaseKey
					(
						RegistryHive.LocalMachine, BaseKeyView).OpenSubKey
					(SVConstants.SP_CONST_REGISTRY_PATH_VIDEOWALL_SETTINGS + SubKeyName);

				return (null == TargetSubKey) ? false : true;
			}
			catch
			{
				return false;
			}
        }

		public void exportRegistry(string filepath)
		{
			//Add time stamp informatino for file name
			string dateTimeNow = DateTime.Now.ToString("yyyy-MM-dd-HHmmss-");

			// A local-time prefix in the form yyyy-MM-dd-HHmmss- gives each export its own file
			// name.
			filepath = filepath + "\\" + dateTimeNow + SVConstants.SP_CONST_REGISTRY_EXPORTED_FILE_NAME;

			string ConsoleLog = " --- ";

			// Creates a MessageBox.
			string caption = "Export Videowall registry";
			MessageBoxButtons buttons;
			MessageBoxIcon icon = MessageBoxIcon.Information;

			try
			{
				using (System.Diagnostics.Process reg = new System.Diagnostics.Process())
				{
					reg.StartInfo.FileName = "reg.exe";

					reg.StartInfo.UseShellExecute = false;
					reg.StartInfo.RedirectStandardOutput = true;
					reg.StartInfo.RedirectStandardError = true;
					reg.StartInfo.CreateNoWindow = true;
					// Double quotes are stripped so the path cannot close the quoted argument
					// early. /y overwrites an existing file without prompting.
					reg.StartInfo.Arguments = "export" +
											  " \"" +
											  SVConstants.SP_CONST_REGISTRY_EXPORT_PATH +
											  "\" \"" +
											  filepath.Replace("\"", string.Empty) + "\"" +
											  " /y";
					reg.Start();

					// Standard output is read to the end before WaitForExit, so a full pipe buffer
					// cannot block reg.exe.
					ConsoleLog = reg.StandardOutput.ReadToEnd();
					// Empty standard output is treated as failure, and the error text is shown
					// with an error icon instead.
					if ("" == ConsoleLog)
					{
						ConsoleLog = reg.StandardError.ReadToEnd();
						icon = MessageBoxIcon.Error;
					}

					reg.WaitForExit();
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("exportRegistry failed! " +
								  ex.Message +
								  "\n");
				// On an exception no message box appears, and the error goes only to the console.
				return;
			}

			// Displays the MessageBox.
			buttons = MessageBoxButtons.OK;
			System.Windows.Forms.MessageBox.Show(ConsoleLog, caption, buttons, icon);
		}


		/// Function Name: PrivateSubKeyGet
        /// 
        /// Return the sub key of registry value name.
        /// Function Param: string SubKeyName - The sub key name.
        /// 
        /// Function Return: The sub key of registry value name.
        /// 
        private RegistryKey PrivateSubKeyGet(string SubKeyName)
        {
            if (null == SubKeyName)
            {
                Console.WriteLine("SubKeyGet failed! SubKeyName is NULL. \n");
                return null;
            }

            RegistryKey VideoWallSettingsKey = RegistryKeyGet();
            // Opened writable. The result is null when the subkey is missing.
            return VideoWallSettingsKey.OpenSubKey(SubKeyName, true);
        }
	}
}
