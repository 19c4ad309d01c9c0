/*
 * A CruiseControl task that, after a successful integration matching at least one configured
 * trigger, copies build outputs into place and checks them into Perforce through P4COM. Run copies
 * every job's file, then opens one connection in the shared _p4 field. DoP4CheckInBatchJob and
 * RunLabeller both use that connection, so they must run between Connect and Disconnect. The
 * check-in resolves each job's depot path, builds a changelist from all the depot paths, and
 * submits it. An optional label named from the build label is then created and, by default,
 * applied to the files.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

using P4COM;

using Exortech.NetReflector;
using ThoughtWorks.CruiseControl.Core;

namespace ThoughtWorks.CruiseControl.P4CheckInPublisher 
{
	#region Helper Classes

	/// <summary>
	/// One check-in entry: From and To give an optional local copy to make first, and DepotPath is
	/// always resolved and included in the changelist.
	/// </summary>
	[ReflectorType("p4CheckInJob")]
	public class P4CheckInJob
	{
		private string _From;
		private string _To;
		private string _DepotPath;

		[ReflectorProperty("from", Required=false)]
		public string From
		{
			get {return _From;}
			set {_From = value;}
		}

		[ReflectorProperty("to", Required=false)]
		public string To
		{
			get {return _To;}
			set {_To = value;}
		}

		[ReflectorProperty("depotPath", Required=true)]
		public string DepotPath
		{
			get {return _DepotPath;}
			set {_DepotPath = value;}
		}
	}

	#endregion

	[ReflectorType("p4CheckInPublisher")]
	public class P4CheckInPublisher : ITask
	{
		#region Private... just there

		private IList _p4CheckInJobs;
		private IList _triggers;
		private p4Labeller _labeller;
		private p4Class _p4;
		private string _user;
		private string _client;
		private string _password;

		#endregion

		#region Properties

		[ReflectorProperty("user", Required=false)]
		public string User
		{
			get {return _user;}
			set {_user = value;}
		}

		[ReflectorProperty("client", Required=false)]
		public string Client
		{
			get {return _client;}
			set {_client = value;}
		}

		[ReflectorProperty("password", Required=false)]
		public string Password
		{
			get {return _password;}
			set {_password = value;}
		}

		[ReflectorCollection("triggers", InstanceType=typeof(ArrayList), Required=true)]
		public IList Triggers
		{
			get
			{
				if (_triggers == null)
					_triggers = new ArrayList();
				
				return _triggers;
			}
			set {_triggers = value;}	
		}
		
		[ReflectorCollection("p4CheckInJobs", InstanceType=typeof(ArrayList), Required=true)]
		public IList P4CheckInJobs
		{
			get
			{
				if (_p4CheckInJobs == null)
					_p4CheckInJobs = new ArrayList();
				
				return _p4CheckInJobs;
			}
			set {_p4CheckInJobs = value;}	
		}

		[ReflectorProperty("p4Labeller", Required=false)]	
		public p4Labeller p4Labeller
		{
			get
			{
				if (_labeller == null)
					_labeller = new p4Labeller();
				
				return _labeller;
			}
			set {_labeller = value;}
		}

		#endregion

		#region ITask
		public void Run(IIntegrationResult result)
		{
			// Anything but a successful build stops here, before any trigger is checked or any
			// file is touched.
			if (result.Status != Remote.IntegrationStatus.Success)
				return;

			if (!ShouldTrigger(result))
				return;

			Console.WriteLine("== Home P4 Checkin Publisher\n");

			//
			// Copy all the files over first
			//		
			foreach (P4CheckInJob job in _p4CheckInJobs)
			{
				// Copies happen before connecting, so a failing File.Copy throws out of Run before
				// any Perforce command is sent.
				DoCopyJob(job);
			}
	

			//
			// Do any depot stuff
			//
			_p4 = new p4Class();
				
			// With form parsing on, the spec printed by "change -o" or "label -o" becomes fields
			// set through set_Var and set_ArrayVar and sent back with "-i".
			_p4.ParseForms();
			if (_user != null)
				_p4.User = _user;
			if (_client != null)
				_p4.Client = _client;
			if (_password != null)
				_p4.Password = _password;
			
			_p4.Connect();

			DoP4CheckInBatchJob();

			RunLabeller(result);

			_p4.Disconnect();	
		}

		#endregion

		#region Private

		private void DoCopyJob(P4CheckInJob job)
		{
			// Entries lacking either path skip the copy but are still resolved and submitted by
			// DepotPath.
			if ( (job.From == null) || (job.To == null) )
				return;
							
			//
			// Now work out the destination and copy the file
			//
			string targetFile = job.To;
			// An existing directory as To keeps the source file name, e.g. From "C:\out\app.dll"
			// and To "D:\ws\bin" give "D:\ws\bin\app.dll"; otherwise To is the full target name.
			// An existing target is overwritten.
			if (Directory.Exists(job.To)) 
			{
				// Its a directory
				targetFile = Path.Combine(job.To, Path.GetFileName(job.From));
			}

			Console.WriteLine("Copying from {0} To {1}\n", job.From, targetFile);
				
			File.Copy(job.From, targetFile, true);	
		}

		private void DoP4CheckInBatchJob()
		{

			//
			// Resolve conflicts first
			//
		
			// -ay accepts yours
			Console.WriteLine("\t Resolving conflicts\n");
			foreach (P4CheckInJob job in _p4CheckInJobs)
			{
				// A resolve failure is only logged, so one path with nothing to resolve does not
				// stop the others or the submit.
				try
				{
					_p4.run("resolve -ay " + job.DepotPath);
				}
				catch (Exception e)
				{
					Console.WriteLine("\t" + e.Message);
				}
			}

			//
			// Get us a changelist
			//
			Console.WriteLine("\tCreating changelist for submission\n");
			_p4.run("change -o");
			_p4.set_Var("Description", "P4CheckinPublisher update");

			// One slot per job in list order; duplicate depot paths are passed through as given.
			Array files = new String[_p4CheckInJobs.Count];
			int i = 0;
			foreach (P4CheckInJob job in _p4CheckInJobs)
			{
				files.SetValue(job.DepotPath, i++);
			}

			_p4.set_ArrayVar("Files", ref files);
			Array desc = _p4.run("change -i");

			//
			// Now extract the change number
			//
			string newchange = desc.GetValue(0).ToString();

			// The first run of digits in the first output line is the change number, e.g. "Change
			// 1234 created." gives 1234.
			string sReg = Regex.Match(newchange, "[0-9]+").ToString();
			int iChange = Convert.ToInt32(sReg);

			//
			// Now Submit the thing
			//
			_p4.run(String.Format("submit -r -c {0}", iChange));
		}
	
		private bool ShouldTrigger(IIntegrationResult result)
		{
			// if we have to trigger..
			bool trigger = false;
			// Any single accepting trigger is enough; an empty list gives false and Run does
			// nothing.
			foreach( TriggerConditionClass condition in _triggers )
			{
				if (condition.Accept(result))
				{
					trigger = true;
					break;
				}
			}
			return trigger;	
		}	
		
		private void RunLabeller(IIntegrationResult result)
		{
			// Labelling is skipped only when no labeller was set and the lazy p4Labeller getter
			// never created one.
			if (_labeller == null)
				return;

			// construct label name
			string labelname = _labeller.Prefix + "_" + result.Label;

			//
			// Create a Label
			//
			Console.WriteLine("\t Creating label " + labelname + "\n");
			_p4.run("label -o " + labelname);

			//
			// Now set the View
			//
			Array depotview = Array.CreateInstance(typeof(string), 1);
			// The label view holds exactly one line, the configured DepotView.
			depotview.SetValue(_labeller.DepotView, 0);
			_p4.set_ArrayVar("View", ref depotview);

			//
			// Now save the label spec
			//
			_p4.run("label -i");

			//
			// Tag the files if we have too
			//
			if (_labeller.AutoTag)
			{
				// Without tagging, the label spec is saved but no file revisions are attached to
				// it.
				_p4.run(String.Format("tag -l {0} {1}", labelname, _labeller.DepotView));
			}
		}

		#endregion

	}

	#region More Helper classes

	[ReflectorType("p4Labeller")]
	public class p4Labeller
	{
		// make sure autotag is on my default
		private string _labelPrefix = String.Empty;
		private string	_depotView = String.Empty;
		private bool _autoTag = true;
		private bool _incrementOnFail = false;

		[ReflectorProperty("prefix", Required=true)]
		public string Prefix
		{
			get {return _labelPrefix;}
			set {_labelPrefix = value;}
		}

		[ReflectorProperty("incrementOnFail", Required=false)]
		public bool IncrementOnFailure
		{
			get {return _incrementOnFail;}
			set {_incrementOnFail = value;}
		}

		[ReflectorProperty("autoTag", Required=false)]
		public bool AutoTag
		{
			get {return _autoTag;}
			set { _autoTag = value;}
		}

		[ReflectorProperty("depotView", Required=true)]
		public string DepotView
		{
			get {return _depotView;}
			set { _depotView = value; }
		}

	}
	
	public enum TriggerCondition
	{
		None,
		ForceBuild,
		IfModificationExists,
		FixedBuild, 
		Any
	};

	[ReflectorType("trigger")]
	public class TriggerConditionClass
	{
		private TriggerCondition _condition;

		[ReflectorProperty("condition", Required=true)]
		public TriggerCondition Condition
		{
			get {return _condition;}
			set {_condition = value;}
		}

		public bool Accept(IIntegrationResult result)
		{
			if (_condition == TriggerCondition.Any)
				return true;

			// Enum names are compared as strings, so ForceBuild matches only a result whose
			// BuildCondition prints as "ForceBuild".
			if (_condition.ToString() == result.BuildCondition.ToString())
				return true;

			// FixedBuild also accepts a build that reports Fixed, even when its BuildCondition
			// name differs.
			if (_condition == TriggerCondition.FixedBuild && result.Fixed == true)
				return true;
						
			return false;
		}
	}
	
	#endregion
}
