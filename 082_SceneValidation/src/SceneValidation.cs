/*
 * Checks a scene document tree for setup mistakes and gathers the findings as messages with a
 * severity. SceneValidator builds a fixed set of checks, each holding a reference back to it, and
 * Validate runs each check whose timing fits the options. Every check looks up schema types by
 * local name in the namespace taken from the options, finds the matching objects in the
 * collection, and returns a list of warnings. SceneValidatorResult collects those lists in check
 * order and flips Success to false as soon as any check reports anything. Some checks also read
 * files on disk that the scene refers to: screen link XML files and sound banks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Schema;
using System.IO;
using Pridaren.Dom;
using System.Xml;
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.Specialized;


namespace SceneValidation
{
	/// <summary>
	/// Settings for one validation run: which timing to run checks for, and the schema namespace
	/// used to qualify every type name the checks look up. Defaults are Time = Always and a fixed
	/// namespace.
	/// </summary>
	public class SceneValidatorOptions
	{
		public SceneValidatorOptions()
		{
			m_time = Validation.ValidateTime.Always;
			m_namespace = "http://home.soltaza.net/schema/sceneeditor/1_3_0";
		}

		#region Properties
		public Validation.ValidateTime Time
		{
			get { return m_time; }
			set { m_time = value;; }
		}

		public string Namespace
		{
			get { return m_namespace; }
			set { m_namespace = value; }
		}
		#endregion

		#region Data
		private Validation.ValidateTime m_time;
		private string m_namespace;
		#endregion
	}

	/// <summary>
	/// Success starts true and changes only through its setter, so a result with no checks run, or
	/// no findings, still reports success.
	/// </summary>
	public class SceneValidatorResult
	{
		public SceneValidatorResult()
		{
			m_results = new List<ValidationResult>();
		}

		/// <summary>
		/// SceneValidator.Validate sets this to false when any check returns at least one entry,
		/// even if every entry is only a Warning.
		/// </summary>
		public bool Success
		{
			get { return m_success; }
			set { m_success = value;}
		}

		public void AddResults(List<ValidationResult> results)
		{
			m_results.AddRange(results);
		}

		public void AddResult(ValidationResult result)
		{
			m_results.Add(result);
		}
		public List<ValidationResult> Results
		{
			get { return m_results; }
		}
		private List<ValidationResult> m_results;

		#region Data
		private bool m_success = true;
		#endregion
	}

	/// <summary>
	/// Owns the list of checks and the collection to check; checks read Namespace back through
	/// their Validator property each time they run, so changing Options between runs changes which
	/// types they look up.
	/// </summary>
	public class SceneValidator
	{
		/// <summary>
		/// Filled only by the private constructor; Validate walks it in registration order, which
		/// sets the order of the combined results.
		/// </summary>
		List<Validation> m_validations = new List<Validation>();


		#region Standard Constructors
		/// <summary>
		/// Registers the sound bank, screen, particle and object checks in that order; every public
		/// constructor chains here first.
		/// </summary>
		private SceneValidator()
		{
			//Register the proper validation objects
			RegisterValidation(new SoundBankValidation(this));
			RegisterValidation(new ScreenValidation(this));
			RegisterValidation(new ParticleValidation(this));
			RegisterValidation(new ObjectValidation(this));
		}
		#endregion

		#region Constructors
		/// <summary>
		/// The collection is kept only when its root is a gameType from the gap schema. Any other
		/// collection leaves m_collection null, and Validate then has nothing to check.
		/// </summary>
		public SceneValidator(DomCollection collection, SceneValidatorOptions options)
			: this()
		{
			// hack proof it (sort of).
			if (collection.RootDomObject.Type == DomSchemaRegistry.GetComplexType(new XmlQualifiedName("gameType", "gap")))
			{
				// Left null for any other root type, so Validate returns an empty, successful
				// result.
				m_collection = collection;
			}

			// Must be non-null before Validate runs on a kept collection, since Validate reads
			// Time and the checks read Namespace from it.
			m_options = options;

		}
		#endregion

		#region Properties
		public SceneValidatorOptions Options
		{
			get { return m_options; }
			set { m_options = value; }
		}

		/// <summary>
		/// Forwarded from the options on each read rather than copied, so it follows later changes
		/// to Options.
		/// </summary>
		public String Namespace
		{
			get { return m_options.Namespace; }
		}
		#endregion
		#region Methods
		private void RegisterValidation(Validation validation)
		{
			m_validations.Add(validation);
		}

		/// <summary>
		/// For each check, runs it if its Frequency equals Options.Time or is Always. For example,
		/// with Time = OnSave a check marked OnLoad is skipped, and with Time = Always only checks
		/// marked Always run.
		/// </summary>
		public SceneValidatorResult Validate()
		{
			SceneValidatorResult results = new SceneValidatorResult();
			if (m_collection == null)
				return results;

			foreach (Validation validation in m_validations)
			{
				if (validation.Frequency == m_options.Time || validation.Frequency == Validation.ValidateTime.Always)
				{
					List<ValidationResult> validationResults = validation.Validate(m_collection);

					// Any entry at all, whatever its severity, counts as a failure of the whole
					// run.
					if (validationResults.Count > 0)
					{
						results.Success = false;
					}

					results.AddResults(validationResults);
				}
			}

			return results;
		}
		#endregion

		#region Data
		private SceneValidatorOptions m_options;
		private DomCollection m_collection;
		#endregion
	}

	#region Validations
	/// <summary>
	/// Base for one check: subclasses set Name, Description and Frequency in their constructors and
	/// return their findings from Validate. Frequency left unset is Always, the enum's zero value.
	/// </summary>
	public abstract class Validation
	{
		#region Definitions
		/// <summary>
		/// Always makes a check run on every call; OnLoad and OnSave run only when the options'
		/// Time is the same value.
		/// </summary>
		public enum ValidateTime
		{
			Always,
			OnLoad,
			OnSave
		}
		#endregion
		#region Constructors
		public Validation(SceneValidator validator)
		{
			m_validator = validator;
		}
		#endregion

		#region Methods
		public abstract List<ValidationResult> Validate(DomCollection collection);
		#endregion
		#region Properties
		public string Name
		{
			get { return m_name; }
			protected set { m_name = value; }
		}

		public string Description
		{
			get { return m_description; }
			protected set { m_description = value; }
		}

		public ValidateTime Frequency
		{
			get { return m_frequency; }
			protected set { m_frequency = value; }
		}

		/// <summary>
		/// The owning validator, used by subclasses to read the namespace for type lookups.
		/// </summary>
		public SceneValidator Validator
		{
			get { return m_validator; }
		}
		#endregion
		#region Data
		private string m_name;
		private string m_description;
		private ValidateTime m_frequency;
		private SceneValidator m_validator;
		#endregion
	}
	
	/// <summary>
	/// Warns about each collection in the master collection whose root type is a velvabex world and
	/// whose schema namespace does not contain the highest velvabex version among the registered
	/// schemas. Runs only when the options' Time is OnLoad.
	/// </summary>
	public class VelvabexValidator : Validation
	{
		#region Constructors
		public VelvabexValidator(SceneValidator validator)
			: base(validator)
		{
			Name = "VelvabexValidator";
			Description = "Check that all velvabex collections in the MasterCollection are of the same version as the velvabex plugin.";
			Frequency = ValidateTime.OnLoad;
		}
		#endregion

		/// <summary>
		/// Check that all velvabex collections in the MasterCollection are of the same version as the velvabex plugin.
		/// </summary>
		public override List<ValidationResult> Validate(DomCollection masterCollection)
		{
			// get the latest version
			if (m_latestVelvabexVersion == "")
				m_latestVelvabexVersion = GetLatestVelvabexVersion();

			// The highest version is worked out on the first call and kept in
			// m_latestVelvabexVersion, so schemas registered after that are not taken into
			// account.
			List<ValidationResult> results = new List<ValidationResult>();

			// iterate through collections in the masterCollection
			foreach (DomCollection collection in masterCollection.Repository)
			{
				// is this an velvabex scene?
				if (collection.RootDomObject.Type.ToString().Contains("velvabex:worldType"))
				{
					// if the namespace doesn't match the target version, add a result entry
					if (!collection.Schema.TargetNamespace.Contains(m_latestVelvabexVersion))
					{
						// The version is shown with dots, so 8_12_800 is printed as 8.12.800.
						results.Add(new ValidationResult(ValidationResult.ResultSeverity.Warning,
							"Velvabex file: " + collection.Uri + " with version older than " + m_latestVelvabexVersion.Replace('_', '.') + " detected. The Export will function correctly but they may not render correctly or at all in the viewport."));
					}
				}				
			}

			return results;
		}

		/// <summary>
		/// Determines the latest version of velvabex schema loaded and returns the version in the form
		/// 8_12_800.
		/// </summary>
		private string GetLatestVelvabexVersion()
		{
			DomSchema[] schemas = DomSchemaRegistry.GetSchemas();
			// The named group captures three underscore-separated numbers from a schema's target
			// namespace; schemas that do not match are skipped.
			string velvabexPattern = @"http://www.zallenix.development.solrolia.net/velvabex/(?<version>\d+_\d+_\d+)/velvabex";
			// Starting from "0_0_0" means the first matching schema always wins the comparison. If
			// no velvabex schema is registered, "0_0_0" is returned.
			string highestVs = "0_0_0";

			// Keeps the largest version seen by comparing each match against the current highest.
			foreach (DomSchema schema in schemas)
			{
				// parse out the target namespace
				Match match;
				match = Regex.Match(schema.TargetNamespace, velvabexPattern, RegexOptions.IgnoreCase);

				// first time through, we don't have a vs.
				if (match.Groups["version"].Success && CompareVersions(match.Groups["version"].Value, highestVs))
				{
					highestVs = match.Groups["version"].Value;
				}
			}

			return highestVs;
		}

		/// <summary>
		/// Takes in two version strings in the format 8_12_220 and returns true if the 1st version is
		/// greater than the 2nd version, false otherwise
		/// </summary>
		private bool CompareVersions(string version1, string version2)
		{
			// Both strings are split on underscores and compared part by part as integers, so
			// 8_12_800 against 8_9_900 gives 8 = 8, then 12 > 9, and returns true.
			string[] digits = version1.Split('_');
			string[] digits2 = version2.Split('_');

			// Versions with a different number of parts, such as 8_12 and 8_12_800, raise an
			// exception instead of being compared.
			if (digits.Length != digits2.Length)
				throw new System.InvalidOperationException("Cannot compare version of different format");

			for (int ii = 0; ii < digits.Length; ii++)
			{
				// The first part that differs decides the result; later parts are only looked at
				// when all earlier parts are equal.
				if (int.Parse(digits[ii]) > int.Parse(digits2[ii]))
				{
					return true;
				}
				else if (int.Parse(digits[ii]) < int.Parse(digits2[ii]))
				{
					return false;
				}
			}

			// if we make it this far they are the same and thus not greater than
			return false;
		}

		#region Data
		/// <summary>
		/// Holds the cached highest version between calls to Validate.
		/// </summary>
		private string m_latestVelvabexVersion = "";
		#endregion
	}

	/// <summary>
	/// Checks that arcade and lua game objects have a game attribute that is set and that contains
	/// an ID of the expected shape. It sets no Name, Description or Frequency, so it runs on every
	/// call.
	/// </summary>
	internal class ObjectValidation : Validation
	{
		/// <summary>
		/// Matches, anywhere in the string, four groups of eight hex digits joined by hyphens, with
		/// optional braces. Because of the leading and trailing .*, text around the ID is allowed,
		/// so "x{0123abcd-0123abcd-0123abcd-0123abcd}y" passes.
		/// </summary>
		static private String ms_uuidPattern = @".*(?<uuid>(\{){0,1}[0-9a-fA-F]{8}\-[0-9a-fA-F]{8}\-[0-9a-fA-F]{8}\-[0-9a-fA-F]{8}(\}){0,1}?).*";

		public ObjectValidation(SceneValidator validator)
			: base(validator)
		{ }

		public override List<ValidationResult> Validate(DomCollection collection)
		{
			// Both types are looked up in the options' namespace; the two loops below apply the
			// same two checks and differ only in the type and message wording.
			DomComplexType arcadeGameType = DomSchemaRegistry.GetComplexType(new XmlQualifiedName("arcadeGameType", Validator.Namespace));
			DomComplexType miniGameType = DomSchemaRegistry.GetComplexType(new XmlQualifiedName("luaGameType", Validator.Namespace));
			
			IList<DomObject> arcade = collection.FindType(arcadeGameType);
			IList<DomObject> mini = collection.FindType(miniGameType);

			List<ValidationResult> results = new List<ValidationResult>();
			
			// check all ArcadeGames
			foreach (DomObject domObj in arcade)
			{
				String name = domObj.GetAttribute("name").ToString();
				String gameID = domObj.GetAttribute("game").ToString();
				// game string has to have something in it
				if (gameID == null || gameID == "")
				{
					String msg = String.Format("Arcade Game \"{0}\" has no game object set", name);
					results.Add(new ValidationResult(ValidationResult.ResultSeverity.Warning, msg));
				}
				// check that the game is a super UUID
				else
				{
					// Reached only for a non-empty game value; one that fails the pattern gets a
					// format warning rather than the empty-value warning.
					Match m = Regex.Match(gameID, ms_uuidPattern);
					if (!m.Success)
					{
						String msg = String.Format("ID of Arcade Game \"{0}\" is not a valid format.", name);
						results.Add(new ValidationResult(ValidationResult.ResultSeverity.Warning, msg));
					}
				}
			}

			// check all Mini games
			foreach (DomObject domObj in mini)
			{
				String name = domObj.GetAttribute("name").ToString();
				String gameID = domObj.GetAttribute("game").ToString();
				// game string has to have something in it
				if (gameID == null || gameID == "")
				{
					String msg = String.Format("Mini Game \"{0}\" has no game object set", name);
					results.Add(new ValidationResult(ValidationResult.ResultSeverity.Warning, msg));
				}
				// check that the game is a super UUID
				else
				{
					Match m = Regex.Match(gameID, ms_uuidPattern);
					if (!m.Success)
					{
						String msg = String.Format("ID of Mini Game \"{0}\" is not a valid format.", name);
						results.Add(new ValidationResult(ValidationResult.ResultSeverity.Warning, msg));
					}
				}
			}

			return results;
		}
	};

	/// <summary>
	/// Warns for every particle effect object that lacks a value for any of the required
	/// attributes.
	/// </summary>
	internal class ParticleValidation : Validation
	{
		#region Constructors
		public ParticleValidation(SceneValidator validator)
			: base(validator)
		{
			Name = "Particle Validation";
			Description = "Validate particle objects are correctly set up.";
		}
		#endregion

		#region Methods
		public override List<ValidationResult> Validate(DomCollection collection)
		{
			DomComplexType ps_type = DomSchemaRegistry.GetComplexType(new XmlQualifiedName("ZALLENIXParticleEffectType", Validator.Namespace));
			IList<DomObject> particle_effects = collection.FindType(ps_type);

			List<ValidationResult> results = new List<ValidationResult>();
			foreach (DomObject domObj in particle_effects)
			{
				String name = domObj.GetAttribute("name").ToString();

				// Each name in this array is checked on every effect; adding a name here adds a
				// check without other changes.
				string[] required_rferences = new string[] { "efx_filename" };
				string ref_name = "";
				
				foreach(string r in required_rferences)
				{
					ref_name = "";

					// A missing attribute and an empty one lead to the same warning, because
					// ref_name is reset to empty before each lookup.
					if (domObj.GetAttribute(r) != null)
					{
						ref_name = domObj.GetAttribute(r).ToString();
					}

					if (ref_name == null || ref_name == "")
					{
						string message = string.Format("Particle Effect attribute {0} doesn't have a value", r);
						results.Add(new ValidationResult(ValidationResult.ResultSeverity.Warning, message));
					}
				}					
			}
  
			return results;
		}
		#endregion
	}

	/// <summary>
	/// Counts the scene's screens that are linked to video and warns when there are more than
	/// ms_kMaxVideoScreens. Video screen IDs come from the screen link files that screenLinksFile
	/// objects refer to.
	/// </summary>
	internal class ScreenValidation : Validation
	{
		#region Definitions
		/// <summary>
		/// With a limit of 3, three video screens pass and a fourth triggers one warning.
		/// </summary>
		private const int ms_kMaxVideoScreens = 3;
		#endregion

		#region Constructors
		public ScreenValidation(SceneValidator validator)
			: base(validator)
		{
			Name = "Screen Validation";
			Description = "Validate screen objects are correctly set up.";
		}
		#endregion

		#region Methods
		public override List<ValidationResult> Validate(DomCollection collection)
		{
			// Both lookups use the options' namespace; screen IDs are matched against what the
			// link files declare.
			DomComplexType screen_type = DomSchemaRegistry.GetComplexType(new XmlQualifiedName("videoScreenType", Validator.Namespace));
			DomComplexType screenlinks_type = DomSchemaRegistry.GetComplexType(new XmlQualifiedName("screenLinksFileType", Validator.Namespace));

			IList<DomObject> screen_bank_list = collection.FindType(screen_type);
			IList<DomObject> screenLinksFiles = collection.FindType(screenlinks_type);

			List<ValidationResult> results = new List<ValidationResult>();

			// Collects the ID of every VIDEO screen from all referenced link files; an ID listed
			// twice is stored twice.
			List<string> videoScreens = new List<string>();
			foreach (DomObject domObj in screenLinksFiles)
			{
				// which screen link file is referenced?
				DomObject fileDomObject = domObj.GetChild("file");
				// A screenLinksFile object without a file child gets a warning and adds no IDs.
				if (fileDomObject == null)
				{
					// hmm...no screenLinksRef?
					results.Add(new ValidationResult(ValidationResult.ResultSeverity.Warning, string.Format("Screen Links object with no file reference {0}", domObj.GetAttribute("name"))));
					continue;
				}

				// The file child is read as an object reference, and the asset it points to gives
				// the local path of the link file.
				SceneInterfaces.ObjectRef objRef = fileDomObject.CreateInterface<SceneInterfaces.ObjectRef>();
				// find its path
				SceneInterfaces.Asset asset = objRef.Reference.As<SceneInterfaces.Asset>();

				// load it
				LoadSceenLinks(asset.FilePath.LocalPath, ref videoScreens, ref results);
			}

			// count the number of video screens in the collection that are in our video screen list
			List<string> colVideoScreenIds = new List<string>();
			// Each screen whose screenId appears in the video list is counted once per screen
			// object, so two screens with the same ID count as two.
			foreach (DomObject domObj in screen_bank_list)
			{
				String name = domObj.GetAttribute("name").ToString();
				string attrib = "screenId";
				string screenID = "";
				
				// A missing screenId attribute and an empty one both lead to the warning below,
				// and such a screen is not counted.
				if (domObj.GetAttribute(attrib) != null)
				{
					screenID = domObj.GetAttribute(attrib).ToString();
				}

				if (screenID == null || screenID == "")
				{
					string message = string.Format("Screen \"{0}\" doesn't have a value for Screen ID.", name);
					results.Add(new ValidationResult(ValidationResult.ResultSeverity.Warning, message));
					continue;
				}

				if (videoScreens.Contains(screenID))
				{
					colVideoScreenIds.Add(screenID);
				}
			}

			// Only one warning is added, however far the count is over the limit.
			if (colVideoScreenIds.Count > ms_kMaxVideoScreens)
			{
				string message = "More than the maximum of {0} screens linked to videos in the scene. Some screens may fail to load due to bandwidth/memory limits.";
				results.Add(new ValidationResult(ValidationResult.ResultSeverity.Warning, string.Format(message, ms_kMaxVideoScreens)));
			}

			return results;
		}

		/// <summary>
		/// Appends the ID of each SCREEN element whose TYPE text is exactly VIDEO to videoScreens.
		/// Any SystemException while loading or reading becomes one warning carrying the exception
		/// message, and IDs added before the failure stay in the list.
		/// </summary>
		private void LoadSceenLinks(string file, ref List<string> videoScreens, ref List<ValidationResult> results)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external resources that the document refers to are not fetched
			// while loading.
			doc.XmlResolver = null;
			try
			{
				doc.Load(file);

				// The path finds SCREEN elements at any depth, not only directly under the root.
				XmlNodeList screens = doc.DocumentElement.SelectNodes("//SCREEN");
				foreach (XmlNode node in screens)
				{
					XmlNode type = node.SelectSingleNode("TYPE");
					// A SCREEN without a TYPE child, or one without an ID attribute below, ends in
					// an exception that the catch turns into a warning and that stops reading the
					// rest of this file.
					if (type.InnerText == "VIDEO")
					{
						string id = node.Attributes["ID"].Value;
						videoScreens.Add(id);
					}
				}
			}
			catch(System.SystemException e)
			{
				// add a result
				results.Add(new ValidationResult(ValidationResult.ResultSeverity.Warning, e.Message));
			}

		}



		#endregion
	}

	/// <summary>
	/// Warns about sound banks with no file reference, and about sounds used by point, ambient and
	/// soundZone2 objects that no bank file in the collection contains.
	/// </summary>
	public class SoundBankValidation : Validation
	{
		#region Constructors
		public SoundBankValidation(SceneValidator validator)
			: base(validator)
		{
			Name = "Sound Bank Validation";
			Description = "Check that all referenced sounds are contained in a referenced SoundBank. Check that SoundBank objects contain a file reference.";
		}
		#endregion

		#region Methods
		public override List<ValidationResult> Validate(DomCollection collection)
		{
			// All four types are looked up in the options' namespace.
			DomComplexType bank_type = DomSchemaRegistry.GetComplexType(new XmlQualifiedName("soundBankType", Validator.Namespace));
			DomComplexType point_type = DomSchemaRegistry.GetComplexType(new XmlQualifiedName("pointSoundType", Validator.Namespace));
			DomComplexType ambient_type = DomSchemaRegistry.GetComplexType(new XmlQualifiedName("ambientSoundType", Validator.Namespace));
			DomComplexType sound_zone2_type = DomSchemaRegistry.GetComplexType(new XmlQualifiedName("soundZone2Type", Validator.Namespace));

			IList<DomObject> sound_bank_list = collection.FindType(bank_type);
			IList<DomObject> point_sound_list = collection.FindType(point_type);
			IList<DomObject> ambient_sound_list = collection.FindType(ambient_type);
			IList<DomObject> sound_zone2_list = collection.FindType(sound_zone2_type);

			StringCollection soundNames = new StringCollection();
			List<ValidationResult> results = new List<ValidationResult>();

			// check all sound banks
			foreach (DomObject domObj in sound_bank_list)
			{
				String name = domObj.GetAttribute("name").ToString();
				String fileRef = "";
				// A bank with no file child, or with an empty ref attribute, gets the warning
				// below.
				DomObject file = domObj.GetChild("file");
				if(file != null)
				{
					fileRef = file.GetAttribute("ref").ToString();
				}
				// fileref has to have something in it
				if (fileRef == null || fileRef == "")
				{
					results.Add(new ValidationResult(ValidationResult.ResultSeverity.Warning, string.Format("Warning: Sound Bank \"{0}\" doesn't have file reference set", name)));
				}
			}

			// check them
			foreach (DomObject domObj in point_sound_list)
			{
				// Only sounds whose sound_type is ScreamBank or empty are checked against the
				// banks; others are skipped.
				String sound = domObj.GetAttribute("sound").ToString();
				String sound_type = domObj.GetAttribute("sound_type").ToString();
				
				// only Screams toggle needs banks
				if(sound_type == "ScreamBank" || sound_type == "")
					if(!DoesBankListContainSound(sound_bank_list, sound))
						soundNames.Add(sound);
			}
			// Ambient sounds keep their name in ambient_sound rather than sound.
			foreach (DomObject domObj in ambient_sound_list)
			{
				string sound = domObj.GetAttribute("ambient_sound").ToString();
				String sound_type = domObj.GetAttribute("sound_type").ToString();
				if (sound_type == "ScreamBank" || sound_type == "")
					if (!DoesBankListContainSound(sound_bank_list, sound))
						soundNames.Add(sound);
			}
			// soundZone2 objects with an empty sound are skipped before the type check.
			foreach (DomObject domObj in sound_zone2_list)
			{
				string sound = domObj.GetAttribute("sound").ToString();
				String sound_type = domObj.GetAttribute("sound_type").ToString();
				if (sound == "")
					continue;
				if (sound_type == "ScreamBank" || sound_type == "")
					if (!DoesBankListContainSound(sound_bank_list, sound))
						soundNames.Add(sound);
			}

			// soundNames keeps duplicates, so a missing sound used by two objects produces two
			// warnings.
			foreach (string name in soundNames)
			{
				string mesage = "Sound " + name + " is referenced in an object but it isn't in a referenced SoundBank";

				ValidationResult result = new ValidationResult(ValidationResult.ResultSeverity.Warning, mesage);
				results.Add(result);
			}

			return results;
		}
		#endregion
		
		#region Static Methods
		/// <summary>
		/// Loads each bank's file in list order and returns true at the first bank that holds a
		/// sound with this name. Banks without a file child are skipped, and an empty list gives
		/// false. Bank files are loaded again on every call.
		/// </summary>
		private static bool DoesBankListContainSound(IList<DomObject> bankList, string soundName)
		{
			foreach (DomObject domObj in bankList)
			{
				// The bank's file path comes from its file child's object reference, the same way
				// ScreenValidation finds link files.
				DomObject file = domObj.GetChild("file");
				if (file != null)
				{
					// we're looking for the full path to the fxb fil
					SceneInterfaces.ObjectRef objRef = file.CreateInterface<SceneInterfaces.ObjectRef>();
					SceneInterfaces.Asset asset = objRef.Reference.As<SceneInterfaces.Asset>();

					// A fresh bank object is created and loaded for every bank checked, so nothing
					// loaded is shared between calls.
					SceneInterfaces.Sound.SCREAM.IBank bank = SceneInterfaces.Sound.SCREAM.SCREAM.CreateBank();
					bank.Load(asset.FilePath.LocalPath);

					if (bank.GetSoundByName(soundName) != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Maps a .bnk extension to .bank and returns other names unchanged, so "level.bnk" becomes
		/// "level.bank".
		/// </summary>
		private static string GetBankFilename(string filename)
		{
			if (Path.GetExtension(filename) == ".bnk")
			{
				return Path.ChangeExtension(filename, ".bank");
			}
			else
				return filename;
		}
		#endregion
	}
	#endregion
	#region Results
	/// <summary>
	/// One finding: a severity and a message fixed at construction, plus an optional DOM object
	/// that can be attached later.
	/// </summary>
	public class ValidationResult
	{
		#region Definitions
		public enum ResultSeverity
		{
			Success,
			Warning,
			Error
		};
		#endregion

		#region Constructors
		public ValidationResult(ResultSeverity severity, string msg)
		{
			m_resultSeverity = severity;
			m_message = msg;
		}
		#endregion

		#region Properties
		public ResultSeverity Severity
		{
			get { return m_resultSeverity; }
		}

		public string Message
		{
			get { return m_message; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// The associated object stays null until this is called; GetAssociatedDomObject returns
		/// whatever was last set.
		/// </summary>
		public void SetAssociatedDomObject(DomObject dObject)
		{
			m_associatedDomObject = dObject;
		}

		public DomObject GetAssociatedDomObject()
		{
			return m_associatedDomObject;
		}
		#endregion
		#region Data
		private ResultSeverity m_resultSeverity;
		private string m_message;
		private DomObject m_associatedDomObject;
		#endregion
	}
	#endregion
}
