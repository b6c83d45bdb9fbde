/*
 * Marks a file as in use by writing a sibling ".lck" file that holds Util.GetCurrentFullName(),
 * and tracks in LockMode what this instance may do with it. The constructor and ChangeLock go
 * through NewLock, which sets mode 0 when it wrote the lock itself, 1 when a lock file already
 * existed, and 3 for a null name. DenyWrite and EnableSave only read that mode, and Release
 * deletes the lock file only in mode 0.
 */
namespace EvvaLio
{
    using System.IO;
    using System.Windows.Forms;

    public class FileLocker
    {
        public string filename;
        public string lockerfile;
        public int LockMode;

        public static string LockFile(string fnam)
        {
            // Replaces the extension, e.g. "plan.xml" gives "plan.lck", so files differing only by
            // extension share one lock file.
            return Path.ChangeExtension(fnam, "lck");
        }

        public static bool IsLocked(string fnam)
        {
            return File.Exists(LockFile(fnam));
        }

        public static string FileOwner(string fnam)
        {
            // File.ReadAllText throws when no lock file exists, so callers check IsLocked first.
            string wx = File.ReadAllText(LockFile(fnam));
            return wx;
        }

        public void ChangeLock(string fnam)
        {
            Release();
            NewLock(fnam);
        }

        public FileLocker(string fnam)
        {
            NewLock(fnam);
        }

        private void NewLock(string fnam)
        {
            if (fnam == null)
            {
                // In mode 3 both DenyWrite and EnableSave return false.
                LockMode = 3;
                lockerfile = null;
            }
            else
            {
                filename = fnam;
                lockerfile = LockFile(fnam);
                // An existing lock file sets mode 1, so this object does not own it and Release will
                // not delete it.
                if (File.Exists(lockerfile))
                {
                    LockMode = 1;
                    return;
                }

                string us = Util.GetCurrentFullName();
                File.WriteAllText(lockerfile, us);
                LockMode = 0;
            }
        }

        public bool DenyWrite(bool silent = false)
        {
            if (!silent && LockMode == 1)
                MessageBox.Show("Kein Schreibrecht zur Datei!");
            return (LockMode == 1);
        }

        public bool EnableSave()
        {
            return LockMode == 0;
        }

        public void Release()
        {
            if (LockMode == 0 && lockerfile != null)
            {
                File.Delete(lockerfile);
            }
        }
    }
}
