/*
 * Reads and writes settings mementos (plastic and fiber materials, printers, profiles, sessions)
 * as JSON files under a folder tree rooted in the machine-wide application data folder. Callers
 * pick a kind through the generic GetUsers, GetDefaults and Import methods, which compare the type
 * argument with the memento interfaces and hand off to a private helper. Folder reads go through
 * GetMemento, which scans a fixed directory and file pattern per kind, deserializes each file and
 * writes it straight back via Save as one JSON object per line. LoadMemento reads that line
 * format. Single mementos are saved, renamed and deleted at the path GetPath builds from the
 * Folders flags chosen by GetRootFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Session;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using Global = Cyrinia.Settings.Global;

namespace Cyrinia.Settings
{
    /// <summary>
    ///     Implementation of <see cref="ISettingFileSerializer" />.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class SettingsFileSerializer : ISettingFileSerializer
    {
        /// <summary>
        /// Set in the static constructor; the other path segments below are read once from Global
        /// when the type is first used.
        /// </summary>
        private static readonly string AuraAppDataPath;
        private static readonly string AuraPath = Global.BelmetoFolder;
        private static readonly string AuraFolderPath = Global.AuraFolder;
        private static readonly string MaterialsFolderPath = Global.MaterialsFolder;
        private static readonly string FibersFolderPath = Global.FibersFolder;
        private static readonly string PlasticsFolderPath = Global.PlasticsFolder;
        private static readonly string PrintersFolderPath = Global.PrintersFolder;
        private static readonly string SessionFolderPath = Global.SessionFolder;
        private static readonly string ProfilesFolderPath = Global.ProfilesFolder;
        private static readonly string UsersFolderPath = Global.UsersFolder;
        private static readonly string DefaultFolder = Global.DefaultFolder;

        /// <summary>
        /// Resolves the machine-wide application data folder (CommonApplicationData), the root of
        /// every folder path this class builds itself.
        /// </summary>
        static SettingsFileSerializer()
        {
            AuraAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        private IEnumerable<IMaterialPMemento> GetDefaultMaterialsP()
        {
            return GetMemento<MaterialPMemento>(true);
        }

        private IEnumerable<IMaterialFMemento> GetDefaultMaterialsF()
        {
            return GetMemento<MaterialFMemento>(true);
        }

        private IEnumerable<IMaterialPMemento> GetUserMementosMaterialsP()
        {
            return GetMemento<MaterialPMemento>(false);
        }

        private IEnumerable<IMaterialFMemento> GetUserMementosMaterialsF()
        {
            return GetMemento<MaterialFMemento>(false);
        }

        /// <summary>
        /// Unlike the other import helpers, this one materializes the lazy LoadMemento sequence
        /// with ToList, so the file is read at once rather than on first enumeration.
        /// </summary>
        public IEnumerable<IMaterialPMemento> ImportMaterialsP(string path)
        {
            return LoadMemento<MaterialPMemento>(path).ToList();
        }

        private IEnumerable<IMaterialFMemento> ImportMaterialsF(string path)
        {
            return LoadMemento<MaterialFMemento>(path);
        }

        private IEnumerable<IPrinterMemento> GetDefaultPrinters()
        {
            return GetMemento<PrinterMemento>(true);
        }

        private IEnumerable<IPrinterMemento> GetUserMementosPrinters()
        {
            return GetMemento<PrinterMemento>(false);
        }

        private IEnumerable<IPrinterMemento> ImportPrinters(string path)
        {
            return LoadMemento<PrinterMemento>(path);
        }

        private IEnumerable<IProfileMemento> GetDefaultProfiles()
        {
            return GetMemento<ProfileMemento>(true);
        }

        private IEnumerable<IProfileMemento> GetUserMementosProfiles()
        {
            return GetMemento<ProfileMemento>(false);
        }

        private static IEnumerable<IProfileMemento> ImportProfiles(string path)
        {
            return LoadMemento<ProfileMemento>(path);
        }

        public ISessionMemento GetLastSession()
        {
            return GetLastSessionMemento();
        }

        /// <summary>
        /// Takes the first line of the file as the session; when the file does not exist
        /// LoadMemento yields a single default element, so the result is null.
        /// </summary>
        public ISessionMemento ImportSession(string path)
        {
            return LoadMemento<SessionMemento>(path).First();
        }

        /// <summary>
        /// Dispatches on the exact interface passed as T; the private helpers return sequences of
        /// the concrete memento classes, which cast to IEnumerable&lt;T&gt; through covariance. Any
        /// other T, including a concrete class, gives null, and so does a kind whose folder holds
        /// no matching files.
        /// </summary>
        public IEnumerable<T> GetUsers<T>() where T : ISettingsMemento
        {
            if (typeof(T) == typeof(IMaterialPMemento)) return (IEnumerable<T>)GetUserMementosMaterialsP();
            if (typeof(T) == typeof(IMaterialFMemento)) return (IEnumerable<T>)GetUserMementosMaterialsF();
            if (typeof(T) == typeof(IPrinterMemento)) return (IEnumerable<T>)GetUserMementosPrinters();
            if (typeof(T) == typeof(IProfileMemento)) return (IEnumerable<T>)GetUserMementosProfiles();
            return null!;
        }

        /// <summary>
        /// Same dispatch as GetUsers, but reads each kind's default folder instead of its user
        /// folder.
        /// </summary>
        public IEnumerable<T> GetDefaults<T>() where T : ISettingsMemento
        {
            if (typeof(T) == typeof(IMaterialPMemento)) return (IEnumerable<T>)GetDefaultMaterialsP();
            if (typeof(T) == typeof(IMaterialFMemento)) return (IEnumerable<T>)GetDefaultMaterialsF();
            if (typeof(T) == typeof(IPrinterMemento)) return (IEnumerable<T>)GetDefaultPrinters();
            if (typeof(T) == typeof(IProfileMemento)) return (IEnumerable<T>)GetDefaultProfiles();
            return null!;
        }

        /// <summary>
        /// Same dispatch on T, reading one JSON object per line from the given path; an unsupported
        /// T gives null.
        /// </summary>
        public IEnumerable<T> Import<T>(string path) where T : ISettingsMemento
        {
            if (typeof(T) == typeof(IMaterialPMemento)) return (IEnumerable<T>)ImportMaterialsP(path);
            if (typeof(T) == typeof(IMaterialFMemento)) return (IEnumerable<T>)ImportMaterialsF(path);
            if (typeof(T) == typeof(IPrinterMemento)) return (IEnumerable<T>)ImportPrinters(path);
            if (typeof(T) == typeof(IProfileMemento)) return (IEnumerable<T>)ImportProfiles(path);
            return null!;
        }

        /// <summary>
        /// Builds the Folders set for a memento: a kind flag (plus MATERIALS for both material
        /// kinds) and DEFAULT or USER from TrueIsBelmetoApproved. Materials are matched by
        /// interface, but printers, profiles and sessions only by their concrete classes; anything
        /// else yields the enum's zero value.
        /// </summary>
        private Folders GetRootFolder(object memento)
        {
            if (memento is IMaterialPMemento) return Folders.PLASTIC | Folders.MATERIALS | GetDefaultFolder(((IMaterialPMemento)memento).TrueIsBelmetoApproved);
            if (memento is IMaterialFMemento) return Folders.FIBERS | Folders.MATERIALS | GetDefaultFolder(((IMaterialFMemento)memento).TrueIsBelmetoApproved);
            if (memento is PrinterMemento) return Folders.PRINTERS | GetDefaultFolder(((PrinterMemento)memento).TrueIsBelmetoApproved);
            if (memento is ProfileMemento) return Folders.PROFILES | GetDefaultFolder(((ProfileMemento)memento).TrueIsBelmetoApproved);
            if (memento is SessionMemento) return Folders.SESSIONS;
            return default;
        }

        /// <summary>
        /// Approved mementos go to the default folder, all others to the user folder.
        /// </summary>
        internal static Folders GetDefaultFolder(bool isBelmetoApproved)
        {
            if (isBelmetoApproved) return Folders.DEFAULT;
            return Folders.USER;
        }

        /// <summary>
        /// Later checks overwrite earlier ones, so result, subfolder and category each hold the
        /// last matching flag. Example: an approved plastic material carries PLASTIC, MATERIALS and
        /// DEFAULT, giving the segments root, BelmetoFolder, AuraFolder, MaterialsFolder,
        /// PlasticsFolder and DefaultFolder in that order.
        /// </summary>
        private string GetFolderPath(object memento)
        {
            string result = string.Empty, subfolder = string.Empty, category = string.Empty;
            Folders folder = GetRootFolder(memento);
            if (folder.HasFlag(Folders.MATERIALS)) result = MaterialsFolderPath;
            if (folder.HasFlag(Folders.PRINTERS)) result = PrintersFolderPath;
            if (folder.HasFlag(Folders.PROFILES)) result = ProfilesFolderPath;
            if (folder.HasFlag(Folders.SESSIONS)) result = SessionFolderPath;
            if (folder.HasFlag(Folders.PLASTIC)) subfolder = PlasticsFolderPath;
            if (folder.HasFlag(Folders.FIBERS)) subfolder = FibersFolderPath;
            if (folder.HasFlag(Folders.DEFAULT)) category = DefaultFolder;
            if (folder.HasFlag(Folders.USER)) category = UsersFolderPath;

            // Empty segments are skipped so Path.Combine gets no blank parts; a session, which has
            // no subfolder or category, stops at SessionFolder.
            List<string> parts = new() { AuraAppDataPath, AuraPath, AuraFolderPath };
            if (result != string.Empty) parts.Add(result);
            if (subfolder != string.Empty) parts.Add(subfolder);
            if (category != string.Empty) parts.Add(category);
            return Path.Combine(parts.ToArray());
        }

        /// <summary>
        /// Returns a single folder-name segment for the memento's kind with no root; if several
        /// flags match, the last check wins.
        /// </summary>
        private string GetPlainFolderPath(object memento)
        {
            Folders folder = GetRootFolder(memento);
            string subfolder = string.Empty;

            if (folder.HasFlag(Folders.PLASTIC)) subfolder = MaterialsFolderPath;
            if (folder.HasFlag(Folders.FIBERS)) subfolder = FibersFolderPath;
            if (folder.HasFlag(Folders.PRINTERS)) subfolder = PrintersFolderPath;
            if (folder.HasFlag(Folders.PROFILES)) subfolder = ProfilesFolderPath;
            if (folder.HasFlag(Folders.SESSIONS)) subfolder = SessionFolderPath;

            return subfolder;
        }

        /// <summary>
        /// Joins the full folder path, a backslash, the memento's Name and the segment from
        /// GetPlainFolderPath. SaveMemento, UpdateNameToUnique and RemoveMemento all use this same
        /// string, so a change here moves where files are written, probed and deleted.
        /// </summary>
        public string GetPath(object memento)
        {
            string folderPath = GetFolderPath(memento);
            string fileName = GetFileName(memento);
            string plainFolderPath = GetPlainFolderPath(memento);
            return folderPath + '\\' + fileName + plainFolderPath;
        }

        /// <summary>
        /// Objects matching none of the memento interfaces get an empty name.
        /// </summary>
        private string GetFileName(object memento)
        {
            if (memento is IMaterialPMemento) return ((IMaterialPMemento)memento).Name;
            if (memento is IMaterialFMemento) return ((IMaterialFMemento)memento).Name;
            if (memento is IPrinterMemento) return ((IPrinterMemento)memento).Name;
            if (memento is IProfileMemento) return ((IProfileMemento)memento).Name;
            if (memento is ISessionMemento) return ((ISessionMemento)memento).Name;
            return "";
        }

        /// <summary>
        /// Sets Name through every interface the object implements; the change is made on the
        /// shared object, so the caller's reference sees the new name.
        /// </summary>
        private void SetFileName(ref ISettingsMemento memento, string name)
        {
            if (memento is IMaterialPMemento materialPMemento)
            {
                materialPMemento.Name = name;
            }

            if (memento is IMaterialFMemento materialFMemento)
            {
                materialFMemento.Name = name;
            }

            if (memento is IPrinterMemento printerMemento)
            {
                printerMemento.Name = name;
            }

            if (memento is IProfileMemento profileMemento)
            {
                profileMemento.Name = name;
            }

            if (memento is ISessionMemento sessionMemento)
            {
                sessionMemento.Name = name;
            }
        }

        /// <summary>
        /// Changes the memento's Name in place until GetPath points at a file that does not exist.
        /// Example: if "Fast" exists it tries "Fast (copy 1)", then "Fast (copy 2)", and so on; the
        /// suffix is always added to the original name, not to the previous attempt.
        /// </summary>
        public void UpdateNameToUnique(ISettingsMemento memento)
        {
            int n = 1;
            string path = GetPath(memento);
            string originalName = GetFileName(memento);
            // A name whose file does not exist yet is left unchanged.
            if (!File.Exists(path)) return;
            while (true)
            {
                string tempName = originalName + " (copy " + n + ")";
                SetFileName(ref memento, tempName);
                if (!File.Exists(GetPath(memento))) break;
                n++;
            }
        }

        /// <summary>
        /// Writes the whole object as one JSON document with Newtonsoft's JsonSerializer, creating
        /// or overwriting the file at GetPath.
        /// </summary>
        public void SaveMemento(object memento)
        {
            try
            {
                using StreamWriter file = File.CreateText(GetPath(memento));
                JsonSerializer serializer = new();
                serializer.Serialize(file, memento);
            }
            catch (Exception)
            {
                // Any failure, including a missing directory, surfaces as this generic exception;
                // the original exception is not attached.
                throw new Exception("Failed to save memento as file");
            }
        }

        /// <summary>
        /// Lazy iterator: nothing is read until the sequence is enumerated. A missing file yields
        /// one null element instead of an empty sequence.
        /// </summary>
        private static IEnumerable<T> LoadMemento<T>(string path) where T : class
        {
            if (!File.Exists(path))
            {
                yield return default!;
                yield break;
            }

            // Each line is parsed as a separate JSON object, the format Save writes.
            string[] lines = File.ReadAllLines(path);
            foreach (string line in lines)
            {
                T memento = JsonConvert.DeserializeObject<T>(line)!;
                yield return memento;
            }
        }

        /// <summary>
        /// Looks for files named SessionMetadataFileName in the session folder and returns the
        /// first one found, after rewriting it through Save as a single JSON line.
        /// </summary>
        private static SessionMemento GetLastSessionMemento()
        {
            string tempPath = Path.Combine(AuraAppDataPath, AuraPath, AuraFolderPath, SessionFolderPath), readablePath;
            string[] metadata = Directory.GetFiles(tempPath, Session.Session.SessionMetadataFileName);
            for (int i = 0; i < metadata.Length; i++)
            {
                readablePath = metadata[i];
                using StreamReader sessionData = File.OpenText(readablePath);
                SessionMemento tempSession = (SessionMemento)new JsonSerializer().Deserialize(sessionData, typeof(SessionMemento))!;

                //close the session file
                sessionData.Close();
                // The reader is closed first because Save reopens the same path with
                // File.CreateText, which truncates it.
                Save(new List<object> { tempSession }, readablePath);

                return tempSession;
            }

            // No metadata file gives null; a missing session folder makes Directory.GetFiles
            // throw.
            return null!;
        }

        /// <summary>
        /// Chooses one folder and file-name pattern per kind, matching either the interface itself
        /// or a class that implements it; if T matched several kinds, the last assignment wins.
        /// </summary>
        private static IEnumerable<T> GetMemento<T>(bool getDefaults) where T : ISettingsMemento
        {
            string[] path = null!;
            Type type = typeof(T);

            if (type.GetInterfaces().Contains(typeof(IMaterialPMemento)) || type == typeof(IMaterialPMemento))
                path = Directory.GetFiles(Path.Combine(AuraAppDataPath, AuraPath, AuraFolderPath, MaterialsFolderPath, PlasticsFolderPath, getDefaults ? DefaultFolder : UsersFolderPath), "Material.FPM.*");
            if (type.GetInterfaces().Contains(typeof(IMaterialFMemento)) || type == typeof(IMaterialFMemento))
                path = Directory.GetFiles(Path.Combine(AuraAppDataPath, AuraPath, AuraFolderPath, MaterialsFolderPath, FibersFolderPath, getDefaults ? DefaultFolder : UsersFolderPath), "P-Material.FFM.*");
            if (type.GetInterfaces().Contains(typeof(IPrinterMemento)) || type == typeof(IPrinterMemento))
                path = Directory.GetFiles(Path.Combine(AuraAppDataPath, AuraPath, AuraFolderPath, PrintersFolderPath, getDefaults ? DefaultFolder : UsersFolderPath), "Printer.*");
            if (type.GetInterfaces().Contains(typeof(IProfileMemento)) || type == typeof(IProfileMemento))
                path = Directory.GetFiles(Path.Combine(AuraAppDataPath, AuraPath, AuraFolderPath, ProfilesFolderPath, getDefaults ? DefaultFolder : UsersFolderPath), "Profile.*");

            // No supported kind, or no matching files, gives null rather than an empty list.
            if (path is not null && path.Any()) // if path is not null and not empty
            {
                List<T> tempList = new();

                for (int i = 0; i < path.Length; ++i)
                {
                    string readablePath = path[i];
                    using StreamReader materialData = File.OpenText(readablePath);
                    T tempMaterial = (T)new JsonSerializer().Deserialize(materialData, typeof(T))!;

                    //close the material file
                    materialData.Close();

                    tempList.Add(tempMaterial);
                    // Each file is rewritten right after reading as one serialized line, so it
                    // ends up in the form Save and LoadMemento use.
                    Save(new List<ISettingsMemento> { tempMaterial }, readablePath);
                }

                return tempList;
            }

            return null!;
        }

        public void ExportMementos<T>(IEnumerable<T> mementos, string path) where T : class
        {
            Save(mementos, path);
        }

        /// <summary>
        /// Serializes each element with JsonConvert onto its own line, overwriting the file; an
        /// empty sequence leaves an empty file. Any failure is replaced by a generic exception.
        /// </summary>
        private static void Save<T>(IEnumerable<T> mementos, string path)
        {
            try
            {
                using StreamWriter outputFile = File.CreateText(path);
                using IEnumerator<T> tempMementos = mementos.GetEnumerator();
                while (tempMementos.MoveNext())
                {
                    string tempStr = JsonConvert.SerializeObject(tempMementos.Current);
                    outputFile.WriteLine(tempStr);
                }
            }
            catch (Exception)
            {
                throw new Exception("Failed to save settings to file");
            }
        }

        /// <summary>
        /// Deletes the file at GetPath, so the memento's Name and approval flag must still match
        /// those it was saved with.
        /// </summary>
        public void RemoveMemento(ISettingsMemento memento)
        {
            DeleteFile(GetPath(memento));
        }

        /// <summary>
        /// A file that does not exist is ignored.
        /// </summary>
        private static void DeleteFile(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }
    }
}
