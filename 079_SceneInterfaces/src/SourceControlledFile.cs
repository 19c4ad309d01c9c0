using System;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace SceneInterfaces
{
    /// <summary>
    /// Base of the scene classes that stand for a file (ISourceControlled): the source control
    /// operations act on the file at the object's FilePath.
    /// </summary>
    public abstract class SourceControlledFile : DomObjectInterface
    {
        private Uri File
        {
            get { return ((ISourceControlled)this).FilePath; }
        }

        public void Add(ISourceControlService service) { service.Add(File); }
        public void Delete(ISourceControlService service) { service.Delete(File); }
        public void CheckIn(ISourceControlService service, string description) { service.CheckIn(new[] { File }, description); }
        public void CheckOut(ISourceControlService service) { service.CheckOut(File); }
        public void GetLatestVersion(ISourceControlService service) { service.GetLatestVersion(File); }
        public void Revert(ISourceControlService service) { service.Revert(File); }
        public SourceControlStatus GetStatus(ISourceControlService service) { return File != null ? service.GetStatus(File) : SourceControlStatus.None; }
    }
}
