/*
 * Creates an object with a repertoire component and adds a string register and a number register
 * to its anim_registers bag. It writes the object and clears the cache, then checks that
 * RepertoireRegisters.Import reads back each register's value type, value names and read/write
 * flags.
 */
using System;
using System.Collections.Generic;
using Home.Editors.RepertoireEditor.Runtime;
using Home.Object;
using NUnit.Framework;

namespace Home.Tests.RepertoireRuntime
{
	[TestFixture]
	public class ObjectRegistersTests
	{
		[Test]
		public void RegistersAreImportedFromTheObjectsRepertoireComponent()
		{
			IObjectDef created = ObjectManager.Instance.CreateObject();
			ObjectComponent repertoire = created.CreateComponent( "repertoire" );
			created.AddComponent( repertoire );
			ObjectBag registers = (ObjectBag)repertoire.GetData( "anim_registers" );
			ObjectBag mood = (ObjectBag)created.CreateListItem( (ObjectList)registers[ "string_registers" ] );
			mood[ "name" ] = "mood";
			mood[ "values" ] = "happy,sad";
			mood[ "lua_read" ] = true;
			ObjectBag speed = (ObjectBag)created.CreateListItem( (ObjectList)registers[ "number_registers" ] );
			speed[ "name" ] = "speed";
			speed[ "repertoire_write" ] = true;
			created.Write();
			// The cache is cleared so the lookup below works from the written object.
			ObjectManager.Instance.ClearCache();

			Dictionary<string, RepertoireRegister> imported = RepertoireRegisters.Import( ObjectManager.Instance.GetObject( created.Uuid ) );
			Assert.AreEqual( typeof( StringValue ), imported[ "mood" ].Type );
			// The comma-separated values become the UIType enum names, in order.
			Assert.AreEqual( new[] { "happy", "sad" }, Enum.GetNames( imported[ "mood" ].UIType ) );
			// Flags left unset on a register read back as false.
			Assert.AreEqual( new[] { true, false }, new[] { imported[ "mood" ].LuaRead, imported[ "mood" ].RepertoireWrite } );
			Assert.AreEqual( typeof( NumberValue ), imported[ "speed" ].Type );
			Assert.AreEqual( new[] { false, true }, new[] { imported[ "speed" ].LuaRead, imported[ "speed" ].RepertoireWrite } );
		}
	}
}
