/*
 * Undoable command that records the State of a group of DomObjects before and after an edit and
 * switches between the two snapshots. Callers must run Begin before the changes and End after
 * them; Do then reapplies the end snapshot and Undo the begin snapshot, matching array positions
 * to objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using Pridaren.Editors.Commands;

namespace Pridaren.Dom.Editors
{
    public class MultipleUpdateCommand : Command
    {
        public MultipleUpdateCommand(string name, ICollection<DomObject> domObjects)
            : base(name)
        {
            // Copying into an array fixes the order, so snapshot entries stay aligned with the
            // objects even if the caller's collection changes later.
            m_domObjects = new DomObject[ domObjects.Count ];
            domObjects.CopyTo( m_domObjects, 0 );
        }

        public void Begin()
        {
            object[] states = new object[ m_domObjects.Length ];
            for ( int i = 0; i < m_domObjects.Length; ++i )
            {
                states[ i ] = m_domObjects[ i ].State;
            }
            
            // All states are serialized together as one array, and each deserialization builds new
            // objects instead of handing back the live State references.
            m_beginState = Serialize( states );
        }

        public void End()
        {
            object[] states = new object[ m_domObjects.Length ];
            for ( int i = 0; i < m_domObjects.Length; ++i )
            {
                states[ i ] = m_domObjects[ i ].State;
            }

            m_endState = Serialize( states );
        }
        

        public override void Do()
        {
            object[] states = Deserialize( m_endState ) as object[];
            for (int i = 0; i < m_domObjects.Length; ++i)
            {
                m_domObjects[ i ].State = states[ i ];
            }
        }

        public override void Undo()
        {
            object[] states = Deserialize( m_beginState ) as object[];
            for (int i = 0; i < m_domObjects.Length; ++i)
            {
                m_domObjects[ i ].State = states[ i ];
            }
        }

        private MemoryStream Serialize( object value )
        {
            MemoryStream ms = new MemoryStream();
            
            BinaryFormatter fmt = new BinaryFormatter();
            fmt.Serialize( ms, value );
            
            return ms;
        }

        private object Deserialize( MemoryStream stream )
        {
            // Rewinding is needed because writing leaves the stream at its end, and because every
            // Do or Undo reads the same stream again.
            stream.Seek( 0, SeekOrigin.Begin );

            BinaryFormatter fmt = new BinaryFormatter();
            object obj = fmt.Deserialize( stream );

            return obj;
        }

        private DomObject[] m_domObjects;
        private MemoryStream m_beginState;
        private MemoryStream m_endState;
    }
}
