/*
 * Parent grain whose runtime type is a branch to a child sound. It adds a KillVoices flag, which
 * is written to the play parameters inverted and kept in XML only for file versions 1.19 and
 * later.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using Pridaren.Utilities;

namespace Banks
{
	public class BranchChildGrain : ParentGrain
	{
		/// <summary>
		/// Defaults to true, which is also the value files older than version 1.19 keep, since they
		/// carry no kill-voices element.
		/// </summary>
		bool m_killVoices = true;

		public BranchChildGrain() 
		{
		}

		[DefaultValue(true)]
		public bool KillVoices
		{
			get
			{
				return m_killVoices;
			}
			set
			{
				SetProperty("KillVoices", ref m_killVoices, value);
			}
		}

        public override byte GetRuntimeType(Platform platform)
        {
            return Runtime.SFX_GRAIN_TYPE_BRANCH;
        }

		/// <summary>
		/// Base parameters are set first, then KillVoices true becomes preserve_active_voices 0 and
		/// false becomes 1.
		/// </summary>
		protected override void SetParams(ref Runtime.PlaySoundParams playSoundParams, Platform platform) {
			base.SetParams(ref playSoundParams, platform);

			// NOTE: Sounds behave oppositely for Banks and SCU vs. runtime.
			playSoundParams.preserve_active_voices = (sbyte)(KillVoices ? 0 : 1);
		}

		#region XML Import / Export

		protected override void WriteXmlSub(XmlWriter writer, System.Version fileVersion, IList<Waveform> waveforms,
			IList<StreamRef> streams)
		{
			base.WriteXmlSub(writer, fileVersion, waveforms, streams);

			if (fileVersion >= new System.Version(1, 19))
			{
				writer.WriteElementString("kill-voices", KillVoices.ToString());
			}
		}

		protected override void ReadXmlSub(XmlReader reader, System.Version fileVersion, IList<Waveform> waveforms,
			IList<StreamRef> streams)
		{
			base.ReadXmlSub(reader, fileVersion, waveforms, streams);

			if (fileVersion >= new System.Version(1, 19))
			{
				// Assigns the field directly, so SetProperty is not called on load. bool.Parse
				// accepts the "True" or "False" that ToString wrote.
				m_killVoices = bool.Parse(XmlUtil.ReadElement(reader, "kill-voices"));
			}
		}

		#endregion
	}

}
