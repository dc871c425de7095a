using System;
using System.IO;
using BSLogs;

namespace SimplePackingDesktop
{
    /// <summary>
    /// Checks taken before a new project file is accepted (at start with "-p file" and on the
    /// Settings screen). Opening a project deletes and recreates the CurrentProject folder
    /// (Extractor), so the new project is accepted only when that folder can be replaced: the
    /// program's folder can be written, and no file of the current project is read-only or held
    /// open by another program.
    /// </summary>
    static class ChecksWhenLoadingTheProjectClass
    {
        public static bool Check()
        {
            try
            {
                Directory.CreateDirectory(Utils.SPDDir);
                var probe = Path.Combine(Utils.SPDDir, Path.GetRandomFileName());
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);

                if (Directory.Exists(Utils.CurrentProjectDir))
                {
                    foreach (var file in Directory.GetFiles(Utils.CurrentProjectDir, "*", SearchOption.AllDirectories))
                    {
                        using (File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                        {
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Warning("Папку текущего проекта нельзя заменить: " + ex.Message);
                return false;
            }
        }
    }
}
