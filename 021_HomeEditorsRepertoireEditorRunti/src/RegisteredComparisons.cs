/*
 * Maps the names used in repertoire data to comparison classes. The table is filled once by the
 * static constructor, and each request creates a new instance of the matching class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Home.Editors.RepertoireEditor.Runtime
{
	public static class RegisteredComparisons
	{
		private static Dictionary<string, Type> s_registered = new Dictionary<string,Type>();

		static RegisteredComparisons()
		{
			RegisterComparison<CompareRegister>("compare_register");
			RegisterComparison<CompareValue>("compare_value");
			RegisterComparison<ComparePreviousState>("compare_previous_state");
			RegisterComparison<ComparePreviousBehaviour>("compare_previous_behaviour");
			RegisterComparison<CompareCurrentBehaviour>("compare_current_behaviour");
			RegisterComparison<CompareStateAge>("compare_state_age");
			RegisterComparison<CompareBehaviourAge>("compare_behaviour_age");
			RegisterComparison<CompareNetworkAge>("compare_network_age");
		}

		private static void RegisterComparison<T>(string name) where T : Comparison
		{
			// Indexer assignment, so registering a name twice keeps the last type instead of
			// throwing.
			s_registered[name] = typeof(T);
		}

		public static Comparison CreateComparisonInstance(string name)
		{
			Comparison cmp = null;

			if(s_registered.ContainsKey(name))
			{
				// Activator needs each registered type to have a public parameterless constructor.
				cmp = (Comparison)Activator.CreateInstance(s_registered[name]);
			}

			// An unregistered name leaves cmp null and ends in this exception, so callers never
			// get null back.
			if(cmp == null)
			{
				throw new Exception("Failed to create comparison from name " + name);
			}

			return cmp;
		}
	}
}
