namespace Home.Editors.Viewer.Views._3DModel
{
    /// <summary>
    /// A named camera of the 3D view, saved as JSON by GLView.GetState and restored by GLView.SetView.
    /// </summary>
    public class ViewPortState
    {
        public string Name;
        public CameraState State = new CameraState();
    }

    public class CameraState
    {
        public float Azimuth;
        public float Elevation;
        public float Distance;
        public Vector Focus = new Vector();
    }

    public class Vector
    {
        public float X;
        public float Y;
        public float Z;
    }
}
