/*
 * Maps output element names to the OutputItem subclasses that handle them. The static constructor
 * fills the map once, before first use. Output.Import calls CreateOutputItemInstance with each
 * child element's name to get a fresh item of the matching type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public static class RegisteredOutputItems
	{
		static RegisteredOutputItems()
		{
			s_registered = new Dictionary<string, Type>();

			RegisterOutputItem<SetRegister>( "set_register" );
			RegisterOutputItem<TriggerEvent>( "trigger_event" );
			RegisterOutputItem<SpawnAction>( "spawn_action" );
			RegisterOutputItem<ClearRegister>( "clear_register" );
			RegisterOutputItem<SetNextBehaviour>( "set_next_behaviour" );
		}

		private static void RegisterOutputItem<T>( string name ) where T : OutputItem
		{
			s_registered[ name ] = typeof( T );
		}

		public static OutputItem CreateOutputItemInstance( string name )
		{
			OutputItem item = null;
			if ( s_registered.ContainsKey( name ) )
			{
				// The registered type is built through its parameterless constructor; an unknown
				// name leaves item null and ends in an exception.
				item = ( OutputItem )Activator.CreateInstance( s_registered[ name ] );
			}

			if ( item == null )
			{
				throw new Exception( "Failed to create output item from name " + name );
			}

			return item;
		}

		// Members
		private static Dictionary<string, Type> s_registered;
	}
}
