using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ConvertLightmaps
{
    //
    // Old lightmapper will create a .txt file that is a list of all the meshes
    // that need to have their lightmaps converted and what type of lightmap
    // they were rendered in
    //
    // It must look for this file, load it up and pass the contents to the
    // appropriate conversion classes
    //
    public class MeshListParser : IReponseFileParser
    {
        //
        // Because of the way we iterate over each mesh to do :
        // Load mesh type-
        // Load "unique" texture -
        // Draw and save
        // 
        // We have to do a special case-switch statement on LOM and RNM textures
        // 
        // Since the new lightmapper is recording the Occlusion and RadNorm rendering separately from
        // the "unique" RGB lightmaps, we cannot rely on that simple structure.
        // 
        // Instead, we'll need to cherry-pick the appropriate lightmaps at the appropriate times and conversion types
        //
        // This is why we organize the ConvertMeshTasks like we do
        List<ConvertMeshTask> IReponseFileParser.GetTasks(string responseFile)
        {
            List<ConvertMeshTask> tasks = new List<ConvertMeshTask>();
            
            //Check that the CSV exists
            FileInfo csvFile = new FileInfo(responseFile);
            if (!csvFile.Exists)
            {
                Logger.Log(string.Format("Error: No response file found at {0}", responseFile));
                // A missing file gives an empty list rather than an exception, so callers only see
                // the logged error.
                return tasks;
            }

            // The reader's using block disposes this stream too, closing the file.
            FileStream rawStream = new FileStream(responseFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using (var csv = new StreamReader(rawStream))
            {
                while (!csv.EndOfStream)
                {
                    string nextLine = csv.ReadLine();
                    List<ConvertMeshTask> tasksForLine = GetTasks(nextLine);
                    tasks.AddRange(tasksForLine);
                }
            }

            return tasks;
        }

        private List<ConvertMeshTask> GetTasks(string line)
        {
            List<ConvertMeshTask> tasks = new List<ConvertMeshTask>();
            
            string[] parts = line.Split('$');
            // A line without any '$' (blank lines included) produces no tasks.
            if (parts.Length <= 1)
            {
                return tasks;
            }

            // Stays Regular when no later piece mentions occlusion or radnorm. If no piece has a
            // value at all, a Regular task is still made with an empty mesh name.
            RenderMethod method = RenderMethod.Regular;
            string meshName = "";
            bool hasMeshPath = false;
            for (int i = 0; i < parts.Length; i++)
            {
                string trimmedPart = parts[i].Trim();
                string value;
                try
                {
                    // Only the text after the first '=' is kept, so "a=b=c" yields "b". A piece
                    // with no '=' throws and is skipped without counting as the mesh name.
                    value = trimmedPart.Split("=".ToCharArray())[1];
                }
                catch (IndexOutOfRangeException)
                {
                    continue;
                }
                
                // The first piece that has a value is taken as the mesh name, whatever its key is
                // called; only the pieces after it are checked for a render method.
                if (!hasMeshPath)
                {
                    meshName = value;
                    hasMeshPath = true;
                    continue;
                }

                // Matching is a case-insensitive substring test, and a later piece overrides an
                // earlier one, so the last occlusion or radnorm value on the line decides the
                // method.
                if (value.ToLower().Contains("occlusion"))
                {
                    method = RenderMethod.LOM;
                }
                else if(value.ToLower().Contains("radnorm"))
                {
                    method = RenderMethod.RNM;
                }
            }

            switch (method)
            {
                // Radiosity normal maps are stored as three directional maps, so one mesh gives
                // three tasks in RNM0, RNM1, RNM2 order.
                case RenderMethod.RNM:
                    tasks.Add(new ConvertMeshTask(LightmapType.RNM0, meshName));
                    tasks.Add(new ConvertMeshTask(LightmapType.RNM1, meshName));
                    tasks.Add(new ConvertMeshTask(LightmapType.RNM2, meshName));
                    break;
                case RenderMethod.LOM:
                    tasks.Add(new ConvertMeshTask(LightmapType.LOM, meshName));
                    break;
                case RenderMethod.Regular:
                    tasks.Add(new ConvertMeshTask(LightmapType.Regular, meshName));
                    break;
            }

            return tasks;
        }

    }  
}
