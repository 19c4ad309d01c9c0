/*
 * Tests that MeshListParser turns a response file into lightmap tasks and returns no tasks for a
 * missing file.
 */
using System.IO;
using System.Linq;
using ConvertLightmaps;
using NUnit.Framework;

namespace ConvertLightmaps.Tests
{
    public class MeshListParserTests
    {
        [Test]
        public void ResponseFileGivesOneTaskPerLightmap()
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, new[]
            {
                "mesh=rock.mdl$method=unique",
                "",
                "mesh=tree.mdl$method=Occlusion",
                "mesh=wall.mdl$type=radnorm",
            });
            IReponseFileParser parser = new MeshListParser();
            var tasks = parser.GetTasks(file).Select(t => t.MeshName + ":" + t.Type);
            File.Delete(file);

            // The blank line is skipped; method unique gives Regular, method Occlusion gives LOM,
            // and type radnorm gives three tasks, RNM0 to RNM2.
            Assert.That(tasks, Is.EqualTo(new[] { "rock.mdl:Regular", "tree.mdl:LOM",
                "wall.mdl:RNM0", "wall.mdl:RNM1", "wall.mdl:RNM2" }));
        }

        [Test]
        public void MissingResponseFileGivesNoTasks()
        {
            IReponseFileParser parser = new MeshListParser();
            // A missing file gives an empty result, not an exception.
            Assert.That(parser.GetTasks("no-such-file.txt"), Is.Empty);
        }
    }
}
