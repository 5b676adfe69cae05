// Stand-in for the engine: assets from a Resources folder on disk, audio with a real spectrum, and
// the web client. WWW also stands in for the game's web servers: it answers from a folder of this
// machine and uses no network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		// Beside the program unless set.
		public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
		internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// .txt gives a TextAsset, .png a Texture2D, .wav an AudioClip; null when absent.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			foreach (string extension in new[] { ".txt", ".png", ".wav" })
			{
				string file = Path.Combine(folder, path + extension);
				Object asset;
				if (!cache.TryGetValue(file, out asset))
				{
					if (!File.Exists(file)) continue;
					if (extension == ".txt") asset = new TextAsset { text = File.ReadAllText(file) };
					else if (extension == ".png") { Texture2D t = new Texture2D(0, 0); t.LoadImage(File.ReadAllBytes(file)); asset = t; }
					else asset = AudioClip.FromWav(File.ReadAllBytes(file));
					asset.name = Path.GetFileNameWithoutExtension(file);
					cache[file] = asset;
				}
				if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
			}
			return null;
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		// The size from the PNG header.
		public bool LoadImage(byte[] data)
		{
			if (data.Length < 24) return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class AudioClip : Object
	{
		internal float[] data = new float[0];
		public int samples;
		public int frequency;
		public int channels;
		public float length { get { return frequency == 0 ? 0 : (float)samples / frequency; } }

		// 16-bit PCM.
		internal static AudioClip FromWav(byte[] wav)
		{
			AudioClip clip = new AudioClip();
			for (int at = 12; at + 8 <= wav.Length; )
			{
				string id = Encoding.ASCII.GetString(wav, at, 4);
				int size = BitConverter.ToInt32(wav, at + 4);
				if (id == "fmt ")
				{
					clip.channels = BitConverter.ToInt16(wav, at + 10);
					clip.frequency = BitConverter.ToInt32(wav, at + 12);
				}
				else if (id == "data")
				{
					size = Math.Min(size, wav.Length - at - 8);
					clip.data = new float[size / 2];
					for (int i = 0; i < clip.data.Length; i++) clip.data[i] = BitConverter.ToInt16(wav, at + 8 + 2 * i) / 32768f;
					clip.samples = clip.data.Length / Math.Max(clip.channels, 1);
				}
				at += 8 + size + (size & 1);
			}
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool playOnAwake = true;
		public float pitch = 1;
		// The play position in seconds.
		public float time;
		bool playing, paused;

		public bool isPlaying { get { return playing; } }

		// After Pause it goes on from where it stopped.
		public void Play()
		{
			if (!paused) time = 0;
			paused = false;
			playing = clip != null;
		}

		public void Pause() { if (playing) { playing = false; paused = true; } }
		public void Stop() { playing = paused = false; time = 0; }

		// Playing stops at the clip's end.
		internal void Advance(float seconds)
		{
			if (!playing) return;
			time += seconds * pitch;
			if (time >= clip.length) Stop();
		}

		// Magnitudes of a windowed DFT of twice as many samples of the clip at the play position;
		// zeros when not playing.
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			System.Array.Clear(samples, 0, samples.Length);
			if (!playing) return;
			int n = samples.Length * 2, start = (int)(time * clip.frequency);
			float[] x = new float[n];
			for (int j = 0; j < n; j++)
			{
				int at = (start + j) * clip.channels + channel;
				double a = 2 * Math.PI * j / (n - 1);
				double w = 0.35875 - 0.48829 * Math.Cos(a) + 0.14128 * Math.Cos(2 * a) - 0.01168 * Math.Cos(3 * a);
				x[j] = at < clip.data.Length ? (float)(w * clip.data[at]) : 0;
			}
			for (int k = 0; k < samples.Length; k++)
			{
				double re = 0, im = 0;
				for (int j = 0; j < n; j++)
				{
					re += x[j] * Math.Cos(2 * Math.PI * k * j / n);
					im -= x[j] * Math.Sin(2 * Math.PI * k * j / n);
				}
				samples[k] = (float)(Math.Sqrt(re * re + im * im) / n);
			}
		}
	}

	public class WWWForm
	{
		internal List<string> fields = new List<string>();

		public void AddField(string fieldName, string value) { fields.Add(fieldName + "=" + value); }
	}

	public class WWW
	{
		// The folder that answers: a URL's path is a file under it.
		public static string folder = Path.Combine(AppContext.BaseDirectory, "www");
		// Each request: the URL, then the form's fields as name=value.
		public static List<string[]> requests = new List<string[]>();

		public string text = "";
		public string error;

		public WWW(string url) : this(url, null) { }

		// Logs and records the request and answers at once.
		public WWW(string url, WWWForm form)
		{
			List<string> request = new List<string> { url };
			if (form != null) request.AddRange(form.fields);
			requests.Add(request.ToArray());
			Debug.Log("WWW " + (form == null ? "GET " : "POST ") + string.Join(" ", request));
			string path = url.Split('?')[0];
			int scheme = path.IndexOf("://");
			if (scheme >= 0) path = path.Substring(scheme + 3);
			if (!url.StartsWith("/")) path = path.IndexOf('/') < 0 ? "" : path.Substring(path.IndexOf('/'));
			string file = Path.Combine(folder, path.TrimStart('/'));
			if (File.Exists(file)) text = File.ReadAllText(file);
			else error = "404 Not Found";
		}
	}
}
