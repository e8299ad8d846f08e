// Stand-in for the engine's audio and the phone's microphone. Nothing is played aloud: a source
// knows what it plays and for how long. The microphone hears what the host sets (Microphone.Hear):
// a steady tone or silence, which a source playing the microphone's clip gives to GetOutputData.
// As on a phone, a microphone without the RECORD_AUDIO permission records silence.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }
		public int frequency { get; private set; }
		public int samples { get { return (int)(length * frequency); } }
		internal bool microphone;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = lengthSamples / (float)frequency, frequency = frequency };
		}
	}

	public static class AudioSettings
	{
		public static int outputSampleRate { get { return 48000; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public float volume = 1f;
		float playStart = -1f;
		float oneShotEnd = -1f;

		public bool isPlaying {
			get { return playStart >= 0 && (loop || clip == null || clip.microphone || Time.time - playStart < clip.length) || Time.time < oneShotEnd; }
		}

		public float time {
			get {
				if (playStart < 0 || clip == null || clip.length <= 0) { return 0f; }
				float t = Time.time - playStart;
				return loop ? t % clip.length : Math.Min(t, clip.length);
			}
		}

		public void Play() { playStart = Time.time; }

		public void Stop() { playStart = -1f; }

		public void PlayOneShot(AudioClip oneShot)
		{
			if (oneShot != null) { oneShotEnd = Math.Max(oneShotEnd, Time.time + oneShot.length); }
		}

		/// <summary>The newest samples of what plays: what the microphone hears for its clip, else zeros.</summary>
		public void GetOutputData(float[] samples, int channel)
		{
			bool hearing = playStart >= 0 && clip != null && clip.microphone && Microphone.recording
				&& PartaGames.Android.PermissionGranterUnity.IsPermissionGranted("android.permission.RECORD_AUDIO");
			double rate = AudioSettings.outputSampleRate;
			double end = Time.time * rate;
			for (int i = 0; i < samples.Length; i++) {
				double t = (end - samples.Length + i) / rate;
				samples[i] = hearing ? Microphone.Sample(t) * volume : 0f;
			}
		}
	}

	public static class Microphone
	{
		const string Device = "Stand-in Microphone";
		static float frequency;
		static float amplitude;
		static float startTime;
		static AudioClip recordingClip;

		internal static bool recording { get { return recordingClip != null; } }

		public static string[] devices { get { return new[] { Device }; } }

		/// <summary>What the microphone hears: a steady tone of that frequency and peak level, or silence for 0.</summary>
		public static void Hear(float hertz, float level)
		{
			frequency = hertz;
			amplitude = hertz > 0 ? level : 0f;
		}

		internal static float Sample(double t) { return amplitude * (float)Math.Sin(2 * Math.PI * frequency * t); }

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			recordingClip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
			recordingClip.microphone = true;
			startTime = Time.time;
			return recordingClip;
		}

		public static void End(string deviceName) { recordingClip = null; }

		/// <summary>The sample the recording has reached in its looping clip.</summary>
		public static int GetPosition(string deviceName)
		{
			if (recordingClip == null) { return 0; }
			return (int)((Time.time - startTime) * recordingClip.frequency) % Math.Max(1, recordingClip.samples);
		}

		/// <summary>Any rate, as most phones report: both limits 0.</summary>
		public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
		{
			minFreq = 0;
			maxFreq = 0;
		}

		internal static void Reset()
		{
			recordingClip = null;
			frequency = 0;
			amplitude = 0;
		}
	}
}
