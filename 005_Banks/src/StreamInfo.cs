/*
 * Reads the format, channel count, duration in seconds, sample rate and size of an audio stream
 * file. GetInfo picks the format from the file extension and returns null instead of throwing when
 * the file is missing, the extension is unknown, or parsing fails. The constructor then dispatches
 * to one parser per format.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using SoundFiles;

namespace Banks
{
	public class StreamInfo
	{
		private struct VpkHeader	// from vpkinfo.cpp
		{
			public uint Id;
			public uint Size;
			public uint DataOffset;
			public uint BufSize;
			public uint SampleRate;
			public uint NumChannels;
		}

		public static StreamInfo GetInfo(string filename)
		{
			try
			{
				StreamFormat format;
				if (File.Exists(filename) && GetFormat(filename, out format))
					return new StreamInfo(filename, format);
				else
					return null;
			}
			catch
			{
				return null;
			}
		}

		private static bool Mp3Parse(string filename, out int channels, out int duration, out int sampleRate)
		{
			return global::Mp3Parse.Mp3Info.Parse(filename, out channels, out duration, out sampleRate);
		}

		public StreamInfo(string filename, StreamFormat format)
		{
			m_format = format;
			m_fileSize = new FileInfo(filename).Length;
			// A format without a case here leaves channels, duration and sample rate at zero.
			switch (m_format)
			{
				case StreamFormat.XVAG:
				case StreamFormat.VAG:
				case StreamFormat.WAV:
					ParseSoundFile(filename);
					break;
				case StreamFormat.VPK:
					ParseVPK(filename);
					break;
				case StreamFormat.MP3:
					ParseMP3(filename);
					break;
			}
		}

		public StreamFormat Format { get { return m_format; } }
		public int Channels { get { return m_channels; } }
		public float Duration { get { return m_duration; } }
		public int SampleRate { get { return m_sampleRate; } }
		public long FileSize { get { return m_fileSize; } }

		private static bool GetFormat(string filename, out StreamFormat format)
		{
			// The extension is upper-cased first, so .wav and .WAV match alike. For an unknown
			// extension, format is set to WAV only to fill the out parameter, and false is
			// returned.
			string ext = Path.GetExtension(filename).ToUpper();
			switch (ext)
			{
				case ".XVAG":
					format = StreamFormat.XVAG;
					return true;
				case ".VAG":
					format = StreamFormat.VAG;
					return true;
				case ".WAV":
					format = StreamFormat.WAV;
					return true;
				case ".VPK":
					format = StreamFormat.VPK;
					return true;
				case ".MP3":
					format = StreamFormat.MP3;
					return true;
				default:
					format = StreamFormat.WAV;
					return false;
			}
		}

		private void ParseSoundFile(string filename)
		{
			using (SoundFile soundFile = new SoundFile(filename))
			{
				m_channels = soundFile.Channels;
				// Duration is frames divided by sample rate: 88200 frames at 44100 Hz give 2.0
				// seconds.
				m_duration = soundFile.Frames / (float)soundFile.SampleRate;
				m_sampleRate = soundFile.SampleRate;
			}
		}

		/// <summary>
		/// Reads the struct's marshalled size, which is six uints or 24 bytes for VpkHeader, then
		/// copies the pinned bytes into a T. The struct's field order must match the file layout.
		/// </summary>
		unsafe private T Read<T>(Stream s) where T : struct
		{
			int Size = Marshal.SizeOf(typeof(T));
			byte[] Data = new byte[Size];
			s.Read(Data, 0, Size);
			fixed (byte* dataPointer = Data)
			{
				return (T)Marshal.PtrToStructure(new IntPtr(dataPointer), typeof(T));
			}
		}

		private void ParseVPK(string filename)
		{
			using (FileStream fileStream = File.OpenRead(filename))
			{
				VpkHeader Header = Read<VpkHeader>(fileStream);
				m_channels = (int)Header.NumChannels;
				// Example: a Size of 1600 gives 1600*28/16 = 2800 samples, which at 44100 Hz is
				// about 0.063 seconds.
				uint numSamples = Header.Size * 28 / 16;	// from vpkinfo.cpp, assumes channels are interleaved
				m_duration = numSamples / (float)Header.SampleRate;
				m_sampleRate = (int)Header.SampleRate;
			}
		}

		private void ParseMP3(string filename)
		{
			int duration;
			// The parsed duration is divided by 1000 and stored as m_duration. A failed parse
			// throws, and GetInfo turns that into a null result.
			if (Mp3Parse(filename, out m_channels, out duration, out m_sampleRate))
				m_duration = duration / 1000f;
			else
				throw new System.ApplicationException("couldn't parse mp3 file");
		}

		private StreamFormat m_format;
		private int m_channels;
		private float m_duration;
		private int m_sampleRate;
		private long m_fileSize;
	}
}
