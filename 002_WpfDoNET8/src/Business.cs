/*
 * Wraps the setup library calls behind the static flag bDllSwitch. When the flag is set, each
 * wrapper forwards to the library entry points. When it is clear, most wrappers do nothing and
 * return a fixed default, and IsInstalled looks for an exist.txt marker instead. Around these
 * wrappers, the class finds other running copies whose Config.xaml matches this installer's
 * version, language and product name, and asks the user before terminating them. It also pushes
 * tip texts and Config.xaml entries to the library, copies and renames registry trees under
 * HKLM\SOFTWARE, and writes the chosen plug-in flags back to Config.xaml.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Linq;
using System.Windows.Interop;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.Windows.Markup;

namespace WpfDoNET8
{
    internal class Business : Toolkit
    {
        public static bool bPopAdv = true;
        /// <summary>
        /// When false, the library is skipped: IsInstalled falls back to exist.txt, and
        /// InstallationScreen fakes progress with its timer.
        /// </summary>
        public static bool bDllSwitch = true;
        public static bool bExternalUISwitch = false;


        /// <summary>
        /// Marshalled in declaration order: name and package as ANSI char pointers, check as a
        /// 32-bit int, and bDelete as a 4-byte Win32 BOOL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct Feature
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string name;

            [MarshalAs(UnmanagedType.LPStr)]
            public string package;

            [MarshalAs(UnmanagedType.I4)]
            public int check;

            [MarshalAs(UnmanagedType.Bool)]
            public bool bDelete;
        }

        /// <summary>
        /// Calls GcadUnInstallIndeed whatever bDllSwitch holds.
        /// </summary>
        public static void UninstallIndeed()
        {
            Business.GcadUnInstallIndeed();
        }

        // 移动注册表项并修改其内容
        public static void CopyRegistryKey(RegistryKey sourceBaseKey, string sourceKeyPath, RegistryKey targetBaseKey, string targetKeyPath)
        {
            // Copies the values first, then recurses into each subkey with both paths extended by
            // its name, rebuilding the whole tree under the target. A missing source or an
            // uncreatable target ends that branch silently. CreateSubKey opens an existing target,
            // so same-named values are overwritten and the others are kept.
            using (RegistryKey sourceKey = sourceBaseKey.OpenSubKey(sourceKeyPath))
            {
                if (sourceKey == null) return;

                using (RegistryKey targetKey = targetBaseKey.CreateSubKey(targetKeyPath))
                {
                    if (targetKey == null) return;

                    // 复制值
                    foreach (string valueName in sourceKey.GetValueNames())
                    {
                        object valueData = sourceKey.GetValue(valueName);
                        targetKey.SetValue(valueName, valueData);
                    }

                    // 复制子键
                    foreach (string subKeyName in sourceKey.GetSubKeyNames())
                    {
                        CopyRegistryKey(sourceBaseKey, sourceKeyPath + @"\" + subKeyName, targetBaseKey, targetKeyPath + @"\" + subKeyName);
                    }
                }
            }
        }
        /// <summary>
        /// Copies HKLM\SOFTWARE\oldKeyName into newKeyName (top-level values here, subtrees through
        /// CopyRegistryKey with full HKLM paths) and only then deletes the old tree. An absent old
        /// key changes nothing, and an existing new key is merged into.
        /// </summary>
        public static void ReNameBelsavioReg(string oldKeyName, string newKeyName)
        {
            using (RegistryKey softwareKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE", true))
            {
                if (softwareKey != null)
                {
                    using (RegistryKey belsavioOld = softwareKey.OpenSubKey(oldKeyName, true))
                    {
                        if (belsavioOld != null)
                        {
                            using (RegistryKey belsavioNew = softwareKey.CreateSubKey(newKeyName))
                            {
                                foreach (string valueName in belsavioOld.GetValueNames())
                                {
                                    object valueData = belsavioOld.GetValue(valueName);
                                    belsavioNew.SetValue(valueName, valueData);
                                }

                                // 复制子键
                                foreach (string subKeyName in belsavioOld.GetSubKeyNames())
                                {
                                    CopyRegistryKey(Registry.LocalMachine, @"SOFTWARE\" + oldKeyName + @"\" + subKeyName, Registry.LocalMachine, @"SOFTWARE\" + newKeyName + @"\" + subKeyName);
                                }
                                // Deleting last means an exception while copying leaves the old
                                // key in place.
                                softwareKey.DeleteSubKeyTree(oldKeyName);
                            }
                        }
                    }
                }
            }
        }

        public static void UpdateInstallType(int nSelType)
        {
            if (bDllSwitch) Business.UpdateCadInstallType(nSelType);
        }

        // 1. 加载外部 XAML 文件并显示
        public static void LoadExternalXaml(string xamlPath)
        {
            // A missing file is ignored, and a file whose root is not a Window shows nothing.
            if (!File.Exists(xamlPath))
            {
                return;
            }
            using (FileStream fileStream = File.OpenRead(xamlPath))
            {
                Window externalWnd = XamlReader.Load(fileStream) as Window;
                // 确保资源中不包含重复的键
                if (externalWnd != null)
                {
                    // The window's own merged dictionaries are replaced by the application's
                    // dictionary objects, so both resolve the same keys.
                    externalWnd.Resources.MergedDictionaries.Clear();
                    foreach (ResourceDictionary resource in Application.Current.Resources.MergedDictionaries)
                    {
                        externalWnd.Resources.MergedDictionaries.Add(resource);
                    }
                    externalWnd.PreviewMouseLeftButtonDown += (s, e) =>
                    {
                        if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                        {
                            externalWnd.DragMove();
                        }
                    };
                    externalWnd.Show();
                }
            }
        }

        /// <summary>
        /// Acts only with bDllSwitch set and at least two arguments. The word Uninstall may be any
        /// argument, in any letter case, e.g. {x, /q, UNINSTALL}. Shutdown is requested whether or
        /// not the user confirmed.
        /// </summary>
        public static void ProcessCmd(string[] args)
        {
            if (bDllSwitch)
            {
                if (args.Length > 1)
                {
                    bool bUninstall = args.Contains("Uninstall", StringComparer.OrdinalIgnoreCase);
                    if (bUninstall)
                    {
                        string splitLine = GetResourceString("IDS_INSTALL_STRING14");
                        TipRes tipRes = Business.Tip(splitLine, TipType.Tip_Propt, null);
                        if (tipRes == TipRes.clkOk)
                        {
                            Window wnd = new UninstallScreen();
                            wnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            wnd.ShowDialog();
                        }
                        Application.Current.Shutdown();
                    }
                }
            }
            return;
        }

        public static void DoPrivacySet(int nUserSet, string strMail)
        {
            if (bDllSwitch) 
                Business.PrivacySet(nUserSet, strMail);

        }
        public static void SendInstallPath(string path, IntPtr hwnd)
        {
            if (bDllSwitch)  Business.SendGcadPath(path);
        }

        /// <summary>
        /// Overwrites four keys of the Config.xaml in the SETUP_PATH folder, storing plug-in
        /// choices as the strings 1 or 0. Always returns true.
        /// </summary>
        public static bool WriteConfig()
        {
            if (bDllSwitch)
            {
                String setupPath = (String)Application.Current.Resources["SETUP_PATH"];

                string path = setupPath + "\\Config.xaml";
                ResourceDictionary rs;
                using (FileStream stream = File.OpenRead(path))
                    rs = (ResourceDictionary)XamlReader.Load(stream);

                rs["SETUP_CLASSIC"] = Application.Current.Resources["SETUP_CLASSIC"];
                rs["Config_TZ_Check"] = Globals.TianZheng ? "1" : "0";
                rs["Config_VBA_Check"] = Globals.VBA ? "1" : "0";
                rs["SETUP_PATH"] = Application.Current.Resources["SETUP_PATH"];

                string strXaml = XamlWriter.Save(rs);
                // XamlWriter output has no line breaks; adding one plus a tab after each closing
                // string element puts each entry on its own line.
                strXaml = strXaml.Replace("</sys:String>", "</sys:String>\r\n\t");
                File.WriteAllText(path, strXaml, System.Text.Encoding.UTF8);
                string s = (String)Application.Current.Resources["SETUP_CLASSIC"];
                // SETUP_CLASSIC must hold an integer string such as 1, or int.Parse throws before
                // OnFinished runs.
                int nExit = int.Parse(s);
                Toolkit.OnFinished(nExit);
            }
            
            return true;
        }

        /// <summary>
        /// Returns the id of the first process named appName, other than this one, whose folder has
        /// a Config.xaml matching this installer's upper-cased version, language and product name.
        /// Returns 0 when none matches. Processes without Config.xaml beside their executable never
        /// match.
        /// </summary>
        public static int CheckGcadProcess(string appName)
        {
            string versi = ((string)Application.Current.Resources["MigrateCustomSettings_VERSION"]).ToUpper();
            string lang = ((string)Application.Current.Resources["RES_LANGUAGE"]).ToUpper();
            string name = ((string)Application.Current.Resources["SETUP_PRODUCTNAME"]).ToUpper();
            versi = versi.Replace('B', 'R');
            Process[] processes = Process.GetProcessesByName(appName);
            int currentId = Process.GetCurrentProcess().Id;
            if (processes.Any())
            {
                foreach (Process process in processes)
                {
                    int processId = process.Id;
                    if (processId == currentId)
                    {
                        continue;
                    }
                    string processPath = process.MainModule.FileName;
                    string directoryName = Path.GetDirectoryName(processPath);
                    string file = Path.Combine(directoryName, "Config.xaml");
                    if (File.Exists(file))
                    {
                        using FileStream stream = File.OpenRead(file);
                        ResourceDictionary rs = (ResourceDictionary)XamlReader.Load(stream);
                        string versiTemp = ((string)rs["MigrateCustomSettings_VERSION"]).ToUpper();
                        string langTemp = ((string)rs["RES_LANGUAGE"]).ToUpper();
                        string nameTemp = ((string)rs["SETUP_PRODUCTNAME"]).ToUpper();
                        versiTemp = versiTemp.Replace('B', 'R');
                        // 已统一转为大写后使用CompareTo比较
                        // 0： 相等， < 0 ： str1比str2小，> 0：str1比str2大
                        // 要求版本号、语言版本和产品名称都必须一致，才进行关闭操作
                        if (versiTemp.CompareTo(versi)==0 && langTemp.CompareTo(lang)==0 && nameTemp.CompareTo(name)==0)
                        {
                            return processId;
                        }
                    }
                }
            }
            return 0;
        } 

        /// <summary>
        /// Returns true only when the user cancels. Returns false once no matching copy remains,
        /// when bDllSwitch is clear, or when anything throws.
        /// </summary>
        public static bool CheckGcadRunning(string appName, string sTip)
        {
            if (bDllSwitch)
            {
                try
                {
                    int oldId = 0;
                    TipRes tipRes = TipRes.clkNone;
                    while (CheckGcadProcess(appName) != 0)
                    {
                        // Queried again because the process may have exited since the loop test; a
                        // 0 equals the initial oldId and just waits.
                        int newId = CheckGcadProcess(appName);

                        // After a successful terminate oldId holds that id, so while the dying
                        // process is still listed the loop only polls every 500 ms.
                        if (oldId == newId)
                        {
                            Thread.Sleep(500);
                            continue;
                        }

                        // A pending Close-and-continue answer means a second copy with a new id is
                        // terminated without another prompt.
                        if (tipRes == TipRes.clkNone && newId != 0)
                        {
                            tipRes = Business.Tip(sTip, TipType.Tip_CloseContinueRetry, null);
                        }

                        if (tipRes == TipRes.clkCloseContinue)
                        {
                            if (Business.TerminateTheProcess(newId))
                            {

                                oldId = newId;
                                try
                                {
                                    Toolkit.KillGcqiIwebProxyProcess(false);
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                // The answer is cleared, so the next pass prompts again.
                                tipRes = TipRes.clkNone;
                            }
                        }
                        else if (tipRes == TipRes.clkCancel)
                        {
                            return true;
                        }
                        else
                        {
                            // Any other answer, such as retry, is cleared so the next pass prompts
                            // again.
                            tipRes = TipRes.clkNone;
                        }
                    }
                }
                catch
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Sends mode 0 (tip texts) and mode 1 (entries of the Config.xaml beside this assembly),
        /// then reads the ini file. Returns false when ReadIniFile fails, and true without sending
        /// anything when bDllSwitch is clear.
        /// </summary>
        public static bool SendResource()
        {
            if (bDllSwitch)
            {

                ResourceDictionary resourceDictionary = new ResourceDictionary();
                resourceDictionary.Source = new Uri("pack://application:,,,/res/tipDt.xaml", UriKind.RelativeOrAbsolute);

                // 将资源字典中的数据转换为数组
                if (resourceDictionary != null)
                {
                    int size = resourceDictionary.Count;
                    KeyValuePair[] keyValueArray = new KeyValuePair[size];
                    int i = 0;
                    foreach (var key in resourceDictionary.Keys)
                    {
                        if (key != null)
                        {
                            if (key is int)
                            {
                                keyValueArray[i].Key = key.ToString();
                            }
                            else
                            {
                                keyValueArray[i].Key = (string)key;
                            }
                            // Double lookup: the app resource under each tipDt key holds an id,
                            // and the text under that id is sent. A missing id sends an empty
                            // string.
                            string val = (string)Application.Current.Resources[key];
                            string sDest_text = GetResourceString(val);
                            keyValueArray[i].Value = sDest_text;
                            i += 1;
                        }
                    }
                    // i counts only filled entries, so it, not the array length, is the count.
                    Toolkit.SendDictionary(keyValueArray, i, 0);
                }


                string assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
                String directoryName = Path.GetDirectoryName(assemblyLocation);

                var configDictionary = new ResourceDictionary();
                string file = directoryName + "\\Config.xaml";
                // A missing Config.xaml skips mode 1 without failing.
                if (File.Exists(file))
                {
                    using FileStream stream = File.OpenRead(file);
                    configDictionary = (ResourceDictionary)XamlReader.Load(stream);
                    if (configDictionary != null)
                    {
                        int size = configDictionary.Count;
                        int i = 0;
                        KeyValuePair[] keyValueArray = new KeyValuePair[size];
                        foreach (var key in configDictionary.Keys)
                        {
                            if (key != null)
                            {
                                keyValueArray[i].Key = (string)key;
                                keyValueArray[i].Value = (string)configDictionary[key];
                                i += 1;
                            }
                        }
                        Toolkit.SendDictionary(keyValueArray, i, 1);
                    }
                }

                bool res = Toolkit.ReadIniFile();

                if (resourceDictionary != null && configDictionary != null && res)
                {
                    return true;
                }
                return false;
            }
            return true;
           
        }

        public static bool CheckSystem(IntPtr hwnd)
        {
            if (bDllSwitch)
            {
                if (!Business.CheckSysInGCAD(hwnd))
                {
                    return false;
                }
            }
            return true;
        }

        public static void Install(IntPtr hwnd)
        {
            if (bDllSwitch)
            {
                Business.InstallStart(hwnd);
            }
        }

        /// <summary>
        /// 1 after GcadUnInstall returns, 0 when bDllSwitch is clear.
        /// </summary>
        public static int Uninstall(IntPtr hwnd)
        {
            if (bDllSwitch)
            {
                Business.GcadUnInstall(hwnd);
                return 1;
            }
            return 0;

        }
        /// <summary>
        /// InstallationScreen calls this on a worker thread after an install error.
        /// </summary>
        public static int InstallError(IntPtr hwnd)
        {

            if (bDllSwitch)
            {
                return Business.GcadInstallError(hwnd);
            }
            return 0;
        }

        // Modify 与 Install一致
        public int Modify(IntPtr hwnd)
        {
            // Modify and Repair both rerun Install and always return 0.
            Business.Install(hwnd);
            return 0;
        }

        public int Repair(IntPtr hwnd)
        {
            Business.Install(hwnd);
            return 0;
        }

        public static bool IsInstalled()
        {
            if (bDllSwitch) 
            {
                return Business.CheckInstalled();
            }
            else
            {
                // The exist.txt marker is written by InstallationScreen's simulated run.
                string assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
                String directoryName = Path.GetDirectoryName(assemblyLocation);
                return File.Exists(directoryName + "\\exist.txt");
            }
        }
        public static void ProcessPlugins()
        {
            if (bDllSwitch)
            {
                // A selected plug-in gets check 1. An unselected TZ plug-in is also flagged for
                // deletion, while VBA's bDelete is false either way.
                Feature fitTZ = new Feature();
                fitTZ.name = GetResourceString("Config_TZ");
                fitTZ.package = GetResourceString("Config_TZ_Pack");

                Feature fitVBA = new Feature();
                fitVBA.name = GetResourceString("Config_VBA");
                fitVBA.package = GetResourceString("Config_VBA_Pack");
                if (Globals.TianZheng)
                {
                    fitTZ.bDelete = false;
                    fitTZ.check = 1;
                }
                else
                {
                    fitTZ.bDelete = true;
                    fitTZ.check = 0;
                }

                if (Globals.VBA)
                {
                    fitVBA.bDelete = false;
                    fitVBA.check = 1;
                }
                else
                {
                    fitVBA.bDelete = false;
                    fitVBA.check = 0;
                }

                Application.Current.Resources["Config_TZ_Check"] = fitTZ.check;
                Application.Current.Resources["Config_VBA_Check"] = fitVBA.check;

                // GetFeture receives TZ first, then VBA.
                Feature[] features = { fitTZ, fitVBA };
                Toolkit.GetFeture(features);
            }
        }

        /// <summary>
        /// Blocks until the dialog closes and returns its _nSel. A null wnd gives an ownerless
        /// dialog.
        /// </summary>
        public static TipRes Tip(string tip, TipType tipType, Window wnd = null)
        {
            TipScreen tipScreen = new TipScreen(tip, tipType);
            tipScreen.Owner = wnd;
            tipScreen.ShowDialog();
            return tipScreen._nSel;
        }

        /// <summary>
        /// Returns null for a missing key, where the string overload returns an empty string.
        /// </summary>
        public static string GetResourceString(int key)
        {
            return (string)Application.Current.Resources[key];
        }

        public static string GetResourceString(string key)
        {
            string val = (string)(Application.Current.Resources[key]);
            if (val != null)
            {
                return val;
            }
            return "";
        }

        /// <summary>
        /// Returns an empty string when the key is absent from Globals._dict.
        /// </summary>
        public static string GetStaticString(string key)
        {
            if (Globals._dict.ContainsKey(key))
            {
                if (Globals._dict.TryGetValue(key, out var value))
                {
                    return value;
                }
            }
            return "";
        }
    }
}
