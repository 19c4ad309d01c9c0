using System.IO;
using ProcessUtils;

namespace AssetPackager
{
    /// <summary>
    /// An AssetProcessor that will process a dds texture into a gtf texture for PS3 using the provided tool options.
    /// </summary>
    public class DDSToGTFAssetProcessor : AssetProcessor
    {
        protected override string ProcessAsset(string inAsset)
        {
            // check to see if we should be running this stuff.
            // filter on extension
            string taskOut = null; 
            // The output sits next to the input with a .gtf extension. For example, "d\a.dds"
            // becomes "d\a.gtf".
            string outFile = Path.GetDirectoryName(inAsset) + @"\" + Path.GetFileNameWithoutExtension(inAsset) + ".gtf";
            string toolPath = (string)this.m_OptionsHash["toolpath"];
            if (ShouldProcess(inAsset))
            {
                // both in and out exist
                // then we check for last update times
                // do not bother generating if the old one exists
                //
                if( File.Exists(outFile) && ( File.GetLastWriteTime(inAsset) <= File.GetLastWriteTime(outFile) ) )
                {
                
                    taskOut = outFile;

                }
                else
                {
                    // we're updating creating a new one.

                    FileAttributes attr_orig = File.GetAttributes(inAsset);
                    // Read-only is cleared so the file can be opened for the tool, then restored
                    // afterwards.
                    File.SetAttributes(inAsset, FileAttributes.Normal);
                
                    // Wait for the file to come online after we copy it over.
                    using (FileStream fs = new FileStream(inAsset, FileMode.Open))
                    {
                        string args = string.Format("-o \"{0}\" \"{1}\"", outFile, inAsset);
                        ProcessRunner pr = new ProcessRunner(toolPath, args);
                        int outval = pr.Run();
                        // Any non-negative exit code counts as success, and a negative one leaves
                        // the input out of Records.
                        if (outval >= 0)
                            taskOut = outFile;
                    }
                    File.SetAttributes(inAsset, attr_orig);
                }

            }
            return taskOut;
        }

        private bool ShouldProcess(string inAsset)
        {
            string outFile = string.Format(@"{0}\{1}.gtf", Path.GetDirectoryName(inAsset), Path.GetFileNameWithoutExtension(inAsset));

            // The check is case-sensitive, so ".DDS" is not converted.
            if (Path.GetExtension(inAsset) != ".dds")
                return false;
            return true;
        }
    }
}
