/*
 * Holds one input file path together with an optional reduced-file path, display prefix,
 * subdirectory, suffix and an attached Carpet. The setters only store values. The getters derive
 * directory and file names from the full path. RedFilewPath falls back to the full path while no
 * reduced path has been set.
 */
namespace LandaTro
{
    public class CarpFile
    {
        string fwpath;
        string redfwpath;
        string prefix;
        string subdi;
        string suffix;
        Carpet cp;
        public CarpFile(string pathe)
        {
            fwpath = pathe;
            prefix = "";
            suffix = "";
            redfwpath = "";
            subdi = "";
            cp = null;
        }
        public void SetRedPath(string redp)
        {
            redfwpath = redp;
        }
        public string GetOriginalDir()
        {
            return System.IO.Path.GetDirectoryName(fwpath);
        }
        public void SetSubDir(string sudi)
        {
            subdi = sudi;
        }
        // this is the directory for the full weight fwpath, NOT the reduced path 
        public string GetRedDirectory()
        {
            // For C:\jobs\a.tec this gives C:\jobs\Red, and GetRedFilewPath then gives
            // C:\jobs\Red\a.tec.
            return GetOriginalDir() + "\\Red";
        }
        // this is the path under seek Red for the reduced full weight 
        public string GetRedFilewPath()
        {
            return GetRedDirectory() + "\\" + System.IO.Path.GetFileName(fwpath);
        }

        public void SetPrefix(string prefx)
        {
            prefix = prefx;
        }
        public void SetSuffix(string suffx)
        {
            suffix = suffx;
        }
        public string GetPrefix()
        {
            return prefix;
        }
        public override string ToString()
        {
            // The display name joins prefix, subdirectory, file name and suffix with no separators
            // added, so prefix 1_ and subdirectory x\ with a.tec give 1_x\a.tec.
            return prefix + subdi + System.IO.Path.GetFileName(fwpath) + suffix;
        }
        public string FileNamwoExt()
        {
            return System.IO.Path.GetFileNameWithoutExtension(fwpath);
        }
        public string OnlyPath()
        {
            return System.IO.Path.GetDirectoryName(fwpath);
        }
        public void SetCarpet(Carpet cpin)
        {
            cp = cpin;
        }
        public Carpet GetCarpet()
        {
            return cp;
        }
        public string FilewPath()
        {
            return fwpath;
        }
        public string RedFilewPath()
        {
            if (redfwpath == "")
            {
                return fwpath;
            }
            return redfwpath;
        }
    }
}
