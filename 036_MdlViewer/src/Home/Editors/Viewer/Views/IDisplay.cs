/*
 * Contract for a view that displays data, returns screenshots at a given size and raises save
 * events.
 */
using System.Drawing;

namespace Home.Editors.Viewer.Views
{
    public delegate void SaveEvent(IDisplay display, object data);

    public interface IDisplay
    {
        void DisplayData();
        Bitmap TakeScreenshot(Size size);

        event SaveEvent SaveScreenshot;
    }
}
