// Stand-in for the pitch detector plug-in, handing on to NWaves' YIN estimator: the last buffer's
// pitch within the set frequency range, as a fractional MIDI note, 0 when it finds none.
using System;
using NWaves.Features;

namespace PitchDetector
{
	public class Detector
	{
		static readonly string[] names = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };

		int sampleRate = 44100;
		float minFreq = 50f;
		float maxFreq = 1600f;
		float lastPitch;

		public void setSampleRate(int rate) { sampleRate = rate; }

		public void SetFreqRange(float min, float max)
		{
			minFreq = min;
			maxFreq = max;
		}

		public void DetectPitch(float[] buffer)
		{
			lastPitch = 0f;
			double energy = 0;
			foreach (float s in buffer) { energy += s * s; }
			int longestPeriod = (int)(sampleRate / minFreq);
			if (energy == 0 || buffer.Length < 2 * longestPeriod + 2) { return; }
			float pitch = Pitch.FromYin(buffer, sampleRate, 0, buffer.Length, minFreq, maxFreq, 0.2f);
			if (pitch >= minFreq && pitch <= maxFreq) { lastPitch = pitch; }
		}

		/// <summary>The last pitch as a MIDI note with its fraction; 0 when there was none.</summary>
		public float lastMidiNotePrecise(int index)
		{
			return lastPitch <= 0 ? 0f : 69f + 12f * (float)Math.Log(lastPitch / 440.0, 2);
		}

		public string midiNoteToString(int note)
		{
			if (note <= 0) { return "--"; }
			return names[note % 12] + (note / 12 - 1);
		}
	}
}
