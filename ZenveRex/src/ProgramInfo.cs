/*
 * Supplies assembly metadata and the file-system paths the program uses for settings, logs,
 * language data and the database. Metadata getters read attributes of the executing assembly by
 * reflection and fall back to an empty string, or for the title to the assembly file name. Path
 * getters build on each other: root directories under the per-user and all-users application data
 * folders are computed once and cached. Versioned directories then append the title and the
 * major.minor version, and file paths are combined from those. Several getters create the
 * directory they return if it is missing, so reading them touches the disk.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System;
using System.IO;

// Durch Festlegen von ComVisible auf FALSE werden die Typen in dieser Assembly unsichtbar 
// für COM-Komponenten. Wenn Sie auf einen Typ in dieser Assembly von 
// COM zugreifen müssen, sollten Sie das ComVisible-Attribut für diesen Typ auf TRUE setzen.
[assembly: ComVisible(false)]

// Die folgende GUID bestimmt die ID der Typbibliothek, wenn dieses Projekt für COM verfügbar gemacht wird
[assembly: Guid("608ca087-d7b6-4597-9712-a38e1d58c2b1")]

namespace ZenveRex {

    internal static class ProgramInfo {
        /// <summary>
        /// Used as the first folder level under the application data and documents folders.
        /// </summary>
        public const string CompanyName = "SyteRix";

        public static string AssemblyTitle {
            get {
                // The first title attribute is used; a missing or empty title falls back to the
                // CodeBase file name without its extension.
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes.Length > 0) {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != "") {
                        return titleAttribute.Title;
                    }
                }
                return System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            }
        }//end AssemblyTitle

        public static Version AssemblyVersion {
            get {
                // Major and Minor select the versioned data directories; Build also appears in the
                // settings file name.
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            }
        }//end AssemblyVersion

        public static string AssemblyDescription {
            get {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                if (attributes.Length == 0) {
                    return string.Empty;
                }
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public static string AssemblyProduct {
            get {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0) {
                    return string.Empty;
                }
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public static string AssemblyCopyright {
            get {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0) {
                    return string.Empty;
                }
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public static string AssemblyCompany {
            get {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (attributes.Length == 0) {
                    return string.Empty;
                }
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }

        /// <summary>
        /// string.Empty marks a path as not yet computed; once set, these fields are never
        /// recomputed during the process.
        /// </summary>
        private static string v_UserAppDataDir = string.Empty;
        private static string v_UserAppDataRootDir = string.Empty;
        public static string UserAppDataRootDir {
            get {
                if (v_UserAppDataRootDir == string.Empty) {
                    // The result is the ApplicationData folder, then the company folder, then
                    // Debug, created on first access if absent.
                    v_UserAppDataRootDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ProgramInfo.CompanyName);
                    v_UserAppDataRootDir = Path.Combine(v_UserAppDataRootDir, "Debug");
                    if (!Directory.Exists(v_UserAppDataRootDir)) {
                        Directory.CreateDirectory(v_UserAppDataRootDir);
                        System.Diagnostics.Debug.WriteLine("Benutzer Firmenprofil Ordner erzeugt: " + v_UserAppDataRootDir);
                    }
                }
                return v_UserAppDataRootDir;
            }
        }//end UserAppDataRootDir

        public static string UserAppDataDir {
            get {
                if (v_UserAppDataDir == string.Empty) {
                    // Joined with literal backslashes rather than Path.Combine. For a title T at
                    // version 2.5 this gives the root, then T, then "Version 2.5".
                    v_UserAppDataDir = UserAppDataRootDir + "\\" + ProgramInfo.AssemblyTitle + string.Format(@"\Version {0}.{1}", ProgramInfo.AssemblyVersion.Major, ProgramInfo.AssemblyVersion.Minor);
                    if (!Directory.Exists(v_UserAppDataDir)) {
                        Directory.CreateDirectory(v_UserAppDataDir);
                        System.Diagnostics.Debug.WriteLine("Benutzerprofil Ordner erzeugt: " + v_UserAppDataDir);
                    }
                }
                return v_UserAppDataDir;
            }
        }//end UserAppDataDir

        public static string UserProgramOptionPath {
            get {
                // The file name carries major, minor and build: version 2.5.3 gives
                // Einstellungen-2-5-3.xml, so each build reads its own file.
                return Path.Combine(ProgramInfo.UserAppDataDir, string.Format("Einstellungen-{0}-{1}-{2}.xml", ProgramInfo.AssemblyVersion.Major, ProgramInfo.AssemblyVersion.Minor, ProgramInfo.AssemblyVersion.Build));
            }
        }

        ///<summary>以前的使用者設定檔名稱</summary>
        public static string PrevUserProgramOptionPath {
            get {
                // Sits in the same versioned directory and differs from UserProgramOptionPath only
                // in lacking the version suffix.
                return Path.Combine(ProgramInfo.UserAppDataDir, "Einstellungen.xml");
            }
        }

        public static string UserLogfilePath {
            get {
                return Path.Combine(ProgramInfo.UserAppDataDir, "LOG.txt");
            }
        }

        public static string UserMyDocumentsDir {
            get {
                // Unlike the app-data paths this is neither cached nor created; for version 2.5 it
                // ends in the company folder, then the title followed by " V2.5".
                string retval = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ProgramInfo.CompanyName);
                retval = Path.Combine(retval, (ProgramInfo.AssemblyTitle + string.Format(" V{0}.{1}", ProgramInfo.AssemblyVersion.Major, ProgramInfo.AssemblyVersion.Minor)));
                return retval;
            }
        }

        private static string v_AllUsersAppDataDir = string.Empty;
        private static string v_AllUsersAppDataRootDir = string.Empty;
        public static string AllUsersAppDataRootDir {
            get {
                if (v_AllUsersAppDataRootDir == string.Empty) {
                    // Same scheme as UserAppDataRootDir, but under CommonApplicationData, which is
                    // shared by all users.
                    v_AllUsersAppDataRootDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ProgramInfo.CompanyName);
                    v_AllUsersAppDataRootDir = Path.Combine(v_AllUsersAppDataRootDir, "Debug");
                    if (!Directory.Exists(v_AllUsersAppDataRootDir)) {
                        Directory.CreateDirectory(v_AllUsersAppDataRootDir);
                        System.Diagnostics.Debug.WriteLine("Benutzer Firmenprofil Ordner erzeugt: " + v_AllUsersAppDataRootDir);
                    }
                }
                return v_AllUsersAppDataRootDir;
            }
        }//end AllUsersAppDataRootDir

        public static string AllUsersAppDataDir {
            get {
                if (v_AllUsersAppDataDir == string.Empty) {
                    v_AllUsersAppDataDir = AllUsersAppDataRootDir + "\\" + ProgramInfo.AssemblyTitle + string.Format(@"\Version {0}.{1}", ProgramInfo.AssemblyVersion.Major, ProgramInfo.AssemblyVersion.Minor);
                    if (!Directory.Exists(v_AllUsersAppDataDir)) {
                        Directory.CreateDirectory(v_AllUsersAppDataDir);
                        System.Diagnostics.Debug.WriteLine("Benutzerprofil Ordner erzeugt: " + v_AllUsersAppDataDir);
                    }
                }

                return v_AllUsersAppDataDir;
            }
        }//end AllUsersAppDataDir

        public static string AllUsersProgramOptionPath {
            get {
                return Path.Combine(ProgramInfo.AllUsersAppDataDir, "Einstellungen.xml");
            }
        }

        public static string StartupPath {
            get {
                // Uses the directory of the process's main executable, so LanguageDataPath
                // resolves next to the program file whatever the current working directory is.
                return Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            }
        }

        public static string LanguageDataPath {
            get {
                return Path.Combine(ProgramInfo.StartupPath, "LanguagesData.lng");
            }
        }

        /// <summary>
        /// Defaults to true, so DatabaseDir uses the all-users tree unless this is switched off.
        /// </summary>
        private static bool pDatabaseDirInAllUser = true;
        public static bool DatabaseDirInAllUser {
            get => pDatabaseDirInAllUser;
            set => pDatabaseDirInAllUser = value;
        }

        /// <summary>
        /// Not cached, so a change to DatabaseDirInAllUser takes effect on the next read; the Data
        /// folder is created if it is missing.
        /// </summary>
        public static string DatabaseDir {
            get {
                string dir;
                if (ProgramInfo.DatabaseDirInAllUser) {
                    dir = Path.Combine(ProgramInfo.AllUsersAppDataDir, "Data");
                } else {
                    dir = Path.Combine(ProgramInfo.UserAppDataDir, "Data");
                }

                if (!Directory.Exists(dir)) {
                    Directory.CreateDirectory(dir);
                }

                return dir;
            }
        }//end DatabaseDir

    }//end class ProgramInfo

}
