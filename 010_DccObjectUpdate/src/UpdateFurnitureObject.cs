/*
 * Replaces every object's seat list with one entry per scene seat string, storing a three-float
 * position and a heading angle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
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
                // Old seats are cleared first, so a scene with no seats leaves the object with
                // none.
                seatsList.Clear();

                foreach (string seat in sceneInfo.Seats)
                {
                    // Each seat is "x y z heading", separated by single spaces; values are parsed
                    // with the invariant culture so dot decimals work under any locale.
                    string[] seatParts = seat.Split(" ".ToCharArray());

                    // A seat with fewer than four parts throws on indexing, and any parts after
                    // the fourth are ignored; e.g. "1.5 0 -2 90" gives position 1.5, 0, -2 and
                    // angle 90.
                    float x = float.Parse(seatParts[0], CultureInfo.InvariantCulture);
                    float y = float.Parse(seatParts[1], CultureInfo.InvariantCulture);
                    float z = float.Parse(seatParts[2], CultureInfo.InvariantCulture);
                    float heading = float.Parse(seatParts[3], CultureInfo.InvariantCulture);

                    ObjectBag seatBag = (ObjectBag)objDef.CreateListItem(seatsList);

                    seatBag["position"] = new float[3] { x, y, z };
                    seatBag["angle"] = heading;
                }
            }
        }
    }
}
