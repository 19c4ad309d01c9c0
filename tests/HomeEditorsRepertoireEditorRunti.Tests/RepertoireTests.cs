/*
 * Round-trip tests for the repertoire model. Each test writes XML to the temp folder, imports it
 * with Repertoire.Import, and usually exports it again and re-imports that output. The asserts
 * then read the condition tree, states, actions and blend trees back through the typed runtime
 * classes. The last test reads the enums and registers that RepertoireConfig builds, without any
 * file.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Home.Editors.RepertoireEditor.Runtime;
using NUnit.Framework;

namespace HomeEditorsRepertoireEditorRunti.Tests
{
	[TestFixture]
	public class RepertoireTests
	{
		/// <summary>
		/// The sample holds one behaviour, one action, one transition and one blend tree. The
		/// behaviour's conditions mix two plain conditions, one with link='false' and a
		/// greater_than comparison, and a nested conditions group. Tests below derive other inputs
		/// from it with string Replace, so its exact text matters.
		/// </summary>
		const string Sample =
@"<repertoire version='1.02.00'>
  <behaviours>
    <behaviour>
      <name>idle</name>
      <initial_state>stand</initial_state>
      <conditions>
        <condition><compare_register>speed</compare_register><compare_to type='number'>0</compare_to></condition>
        <condition link='false' comparison='greater_than'><compare_register>is_sitting</compare_register><compare_to type='boolean'>True</compare_to></condition>
        <condition><conditions><condition><compare_state_age/><compare_to type='number'>2.5</compare_to></condition></conditions></condition>
      </conditions>
      <state>
        <name>stand</name>
        <output><on_entry><set_register><name>speed</name><data type='number'>1.5</data></set_register></on_entry></output>
        <duration>3</duration>
        <animation><type>skeletal</type><resource>stand_idle</resource></animation>
        <locomotion><speed>2</speed><resource>walk_tree</resource></locomotion>
      </state>
    </behaviour>
  </behaviours>
  <actions>
    <action>
      <name>wave</name>
      <state><name>wave</name><animation override_duration='true'><type>blendShape</type><resource>wave_face</resource></animation></state>
      <is_blocking>true</is_blocking>
      <priority>4</priority>
      <duration type='number:range'><element>1</element><element>2</element></duration>
    </action>
  </actions>
  <transitions>
    <transition from='stand_idle' to='wave_face'><animation><type>skeletal</type><resource>stand_to_wave</resource></animation></transition>
  </transitions>
  <blend_trees>
    <blend_tree><name>walk_tree</name><type>skeletal</type><animation><type>skeletal</type><resource>walk</resource></animation></blend_tree>
  </blend_trees>
</repertoire>";

		/// <summary>
		/// Writes the text to a file of that name in the temp folder, overwriting any earlier run,
		/// and returns the full path for Import.
		/// </summary>
		string Write( string name, string text )
		{
			string path = Path.Combine( Path.GetTempPath(), name );
			File.WriteAllText( path, text );
			return path;
		}

		[Test]
		public void ImportExportKeepsTheRepertoire()
		{
			// Every Import call in this fixture passes null as its second argument.
			Repertoire rep = Repertoire.Import( Write( "rep021.xml", Sample ), null );
			string outPath = Path.Combine( Path.GetTempPath(), "rep021.out.xml" );
			rep.Export( outPath );
			// The asserts read the re-imported copy, not the first import, so they check what
			// Export wrote and not just what Import built.
			Repertoire again = Repertoire.Import( outPath, null );

			Assert.AreEqual( "1.02.00", again.Version );
			Behaviour idle = again.Behaviours[0];
			Assert.AreEqual( "stand", idle.InitialState );
			// The plain conditions join with Or (one link='false'), under an And with the group's
			// condition; export writes the Or pair as the group, so the order of the two swaps.
			OperatorNode root = (OperatorNode)idle.ConditionTree.Root;
			Assert.AreEqual( OperatorNode.Operator.And, root.Type );
			OperatorNode inner = root.Children.OfType<OperatorNode>().Single();
			Assert.AreEqual( OperatorNode.Operator.Or, inner.Type );
			Assert.AreEqual( 2, inner.Children.Count );
			// Only the is_sitting condition carried comparison='greater_than', so finding
			// Greater_Than on child 1 shows which condition sits there and that the attribute
			// survived export.
			Assert.AreEqual( ComparisonType.EqualityOperator.Greater_Than,
				( (CompareRegister)( (ConditionNode)inner.Children[1] ).Value.Comparison ).ComparisonType.Operator );
			// The set_register on_entry data 1.5 comes back as a float NumberValue.
			Assert.AreEqual( 1.5f, ( (NumberValue)( (SetRegister)idle.States[0].Output.OnEntry[0] ).Value ).Value );

			Home.Editors.RepertoireEditor.Runtime.Action wave = again.Actions[0];
			Assert.IsTrue( wave.IsBlocking );
			Assert.AreEqual( 4, wave.Priority );
			// The duration of type number:range with elements 1 and 2 reads back as a
			// NumberRangeValue whose Max is 2.
			Assert.AreEqual( 2, ( (NumberRangeValue)wave.Duration.Value ).Max );
			Assert.IsTrue( wave.States[0].Animations[0].OverrideDuration );
			Assert.AreEqual( BlendTreeType.blendShape, wave.States[0].Animations[0].Type );
			Assert.AreEqual( "walk", again.BlendTrees[0].Animations[0].Resource );

			// The expected list covers the state animations and then the transition animation. The
			// blend tree's "walk" and the locomotion resource "walk_tree" are not part of it.
			CollectionAssert.AreEqual( new[] { "stand_idle", "wave_face", "stand_to_wave" }, again.ListAnimResources() );
		}

		[Test]
		public void ConditionsOfOnlyAGroupExportTheSameEachRoundTrip()
		{
			// Both Replace calls must match the sample text exactly, so that only the nested group
			// is left under conditions.
			string groupOnly = Sample.Replace( "<condition><compare_register>speed</compare_register><compare_to type='number'>0</compare_to></condition>", "" )
				.Replace( "<condition link='false' comparison='greater_than'><compare_register>is_sitting</compare_register><compare_to type='boolean'>True</compare_to></condition>", "" );
			string first = Path.Combine( Path.GetTempPath(), "rep021.group1.xml" ), second = Path.Combine( Path.GetTempPath(), "rep021.group2.xml" );
			Repertoire.Import( Write( "rep021.group.xml", groupOnly ), null ).Export( first );
			Repertoire.Import( first, null ).Export( second );
			// Only the first and second exports are compared, so the test requires export to be
			// stable after one round trip, not equal to the hand-written sample.
			Assert.AreEqual( File.ReadAllText( first ), File.ReadAllText( second ) );
		}

		[Test]
		public void ImportRefusesBrokenFiles()
		{
			// Assert.Throws<Exception> passes only for an exception of exactly type Exception, not
			// a subclass. A root element other than repertoire must fail that way.
			Assert.Throws<Exception>( () => Repertoire.Import( Write( "rep021.bad.xml", "<other/>" ), null ) );
			// An unknown condition element name deep inside a nested group must also make the
			// whole import throw.
			string unknown = Sample.Replace( "compare_state_age", "compare_moon_phase" );
			Assert.Throws<Exception>( () => Repertoire.Import( Write( "rep021.unknown.xml", unknown ), null ) );
		}

		[Test]
		public void ConfigBuildsItsEnumsAndRegisters()
		{
			// The gender enum type is built at run time by the config, with its names in the order
			// male, female. The register of the same name uses that type as its UI type and has
			// RepertoireWrite set to false.
			RepertoireConfig config = RepertoireConfig.GetInstance();
			Type gender = config.GetEnums()["gender"];
			Assert.IsTrue( gender.IsEnum );
			CollectionAssert.AreEqual( new[] { "male", "female" }, Enum.GetNames( gender ) );
			IRegister register = config.GetConfigDefinedRegisters()["gender"];
			Assert.AreEqual( gender, register.UIType );
			Assert.IsFalse( register.RepertoireWrite );
			Assert.AreEqual( typeof( NumberValue ), config.GetConfigDefinedRegisters()["speed"].BaseType );
		}
	}
}
