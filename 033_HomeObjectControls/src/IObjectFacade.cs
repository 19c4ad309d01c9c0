/*
 * Contract for panels that bind themselves to an object by uuid; FacadeChooser calls Attach right
 * after creating each one.
 */
using System;
using System.Windows.Forms;
using Home.Object;
using Home.Dcc.Object;

namespace Home.Object.Controls
{
    public interface IObjectFacade
    {
        void Attach(Uuid uuid, SceneInfo sceneInfo);
    }
}
