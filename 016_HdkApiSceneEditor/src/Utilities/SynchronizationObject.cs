/*
 * Gives scripts the Scene Editor's main form as an ISynchronizeInvoke, so that work started on
 * other threads can be marshalled onto the editor's main thread. Get looks up the application host
 * plugin and hands back its main form.
 */
using System.ComponentModel;
using SceneEditor;
using Pridaren.Editors;
using Pridaren.Editors.Services;
using Home.Scripting.Attributes;

namespace HdkApi.SceneEditor.Utilities
{

    /// <summary>
    /// Static class which can be used to get the synchronization object for SceneEditor
    /// </summary>
    [HdkClassDoc("SynchronizationObject", "Provides a synchronization object for the main Scene Editor thread, this is useful for forcing a delegate to be executed on the main Scene Editor thread, for more information about synchronization objects see: http://msdn.microsoft.com/en-us/library/system.componentmodel.isynchronizeinvoke.aspx")]
    [HdkRemark(RemarkSeverity.Info, "SynchronizationObject is an advanced class which you should only have to use if you are dealing with multithreading, in general you should rarely need to use this class")]
    [HdkAccess(HdkAccessType.Public)]
    [HdkAuthor("sync_author@example.com")]
    [HdkVersion("1.55")]
    [HdkExample("sync_object_example.py")]
    [HdkTest("Tests/Synchronization_test.py")]
    [HDKLibrary("Utilities")]
    public static class SynchronizationObject
    {
        
        /// <summary>
        /// Gets the synchronization object
        /// </summary>
        /// <returns>The synchronization object</returns>
        [HdkAccess(HdkAccessType.Public)]
        [HdkMethodDoc("Get", "Gets the synchronization object")]
        [HdkVersion("1.55")]
        [HdkReturnValueDoc("ISynchronizeInvoke", "The synchronization object")]
        public static ISynchronizeInvoke Get()
        {
            // The host service is looked up in the plugin registry on every call rather than
            // cached, so each call returns whatever main form the host reports at that moment.
            IApplicationHostService appHost = LevelEditorApplication.Plugins.GetPlugin<IApplicationHostService>();
            // Callers use InvokeRequired, Invoke or BeginInvoke on the returned object to run a
            // delegate on the thread that owns it.
            return appHost.MainForm;
        }
    }
    
}
