using System;
using System.Collections.Generic;
using Home.Object;

namespace DccObjectUpdate
{
    class UpdateFurnitureObject
    {
        internal static  void Update(List<IObjectDef> objectDefs, SceneInfo sceneInfo)
        {
            foreach (IObjectDef objDef in objectDefs)
            {
                ObjectComponent seatsComp = objDef.GetComponent("furniture");
                ObjectList seatsList = (ObjectList)seatsComp.GetData("seats");
                // Existing seats are cleared and rebuilt entirely from the scene.
                seatsList.Clear();

                foreach (string seat in sceneInfo.Seats)
                {
                    // Each seat is "x y z heading", separated by single spaces; float.Parse uses
                    // the current culture, so a comma-decimal locale will fail to parse "1.5".
                    string[] seatParts = seat.Split(" ".ToCharArray());

                    float x = float.Parse(seatParts[0]);
                    float y = float.Parse(seatParts[1]);
                    float z = float.Parse(seatParts[2]);
                    float heading = float.Parse(seatParts[3]);

                    ObjectBag seatBag = (ObjectBag)objDef.CreateListItem(seatsList);

                    seatBag["position"] = new float[3] { x, y, z };
                    seatBag["angle"] = heading;
                }
            }
        }
    }
}
