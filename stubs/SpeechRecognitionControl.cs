// Stand-in for the SpeechRecognition ActiveX control, a Windows COM server that can't be had here.
// It speaks through Debian's espeak-ng and sox; its sound card is a stand-in too: playing writes
// the wave's bytes into speaker.wav in the working directory at the wave's own byte rate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace SpeechRecognitionLib {
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class SpeechRecognitionControl : _DSpeechRecognition {
		// Rate, bits and channels of each output wave format.
		private static readonly int[][] formats = {
			new[] { 8000, 8, 1 }, new[] { 11025, 8, 1 }, new[] { 16000, 16, 1 },
			new[] { 22050, 16, 1 }, new[] { 44100, 16, 1 }, new[] { 44100, 16, 2 } };
		private static readonly object speaker = new object();
		private static int playing;
		private static volatile bool paused;
		private List<string[]> voices = new List<string[]>();
		private string voice = "";
		private int[] format = formats[0];

		/// <summary>
		/// Does on Mono what installing the control does on Windows: Mono creates a ComImport class
		/// through the creation callback registered for it in ExtensibleClassFactory.
		/// </summary>
		public static void Register() {
			FieldInfo field = typeof(ExtensibleClassFactory).GetField("hashtable", BindingFlags.NonPublic | BindingFlags.Static);
			((Hashtable)field.GetValue(null))[typeof(SpeechRecognitionClass)] = new ObjectCreationDelegate(
				aggregator => Marshal.GetIUnknownForObject(new SpeechRecognitionControl()));
		}

		public void AboutBox() {
			Console.WriteLine("SpeechRecognitionControl: stand-in for the SpeechRecognition control, speaking through espeak-ng and sox");
		}

		public void InitControl() {
			voices = Run("espeak-ng", "--voices").Split('\n').Skip(1)
				.Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
				.Where(columns => columns.Length > 3).ToList();
		}

		public int GetVoiceCount() {
			return voices.Count;
		}

		public string GetVoiceName(int index) {
			return voices[index][3];
		}

		public void SetSelectedVoice(int index) {
			voice = "-v " + voices[index][1] + " ";
		}

		public int GetOutputWaveFormatCount() {
			return formats.Length;
		}

		public string GetOutputWaveFormatName(int index) {
			int[] f = formats[index];
			return f[0] / 1000 + "kHz " + f[1] + "Bit " + (f[2] == 1 ? "Mono" : "Stereo");
		}

		public void SetSelectedOutputWaveFormat(int index) {
			format = formats[index];
		}

		public bool Speak(string strText) {
			return WithTempFile(wave => SpeakToWave(strText, wave) && SpeakFromWaveFile(wave));
		}

		public bool SpeakFromText(string strTextFile) {
			return WithTempFile(wave => SpeakFromTextToWave(strTextFile, wave) && SpeakFromWaveFile(wave));
		}

		public bool SpeakToWave(string strText, string strWaveFile) {
			return WithTempFile(text => {
				File.WriteAllText(text, strText);
				return SpeakFromTextToWave(text, strWaveFile);
			});
		}

		public bool SpeakFromTextToWave(string strTextFile, string strWaveFile) {
			return WithTempFile(raw => Run("espeak-ng", voice + "-w \"" + raw + "\" -f \"" + strTextFile + "\"") != null
				&& Run("sox", "-t wav \"" + raw + "\" -r " + format[0] + " -b " + format[1] + " -c " + format[2]
					+ " -t wav \"" + strWaveFile + "\"") != null);
		}

		/// <summary>
		/// Plays the wave on a background thread, replacing one still playing, and returns at once.
		/// </summary>
		public bool SpeakFromWaveFile(string strWaveFile) {
			if (!File.Exists(strWaveFile)) {
				return false;
			}
			byte[] data = File.ReadAllBytes(strWaveFile);
			int chunk = BitConverter.ToInt32(data, 28) / 10;
			int play;
			lock (speaker) {
				play = ++playing;
			}
			new Thread(() => {
				using (FileStream output = new FileStream("speaker.wav", FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
					for (int done = 0; done < data.Length; Thread.Sleep(100)) {
						lock (speaker) {
							if (play != playing) {
								return;
							}
							if (!paused) {
								output.Write(data, done, Math.Min(chunk, data.Length - done));
								output.Flush();
								done += chunk;
							}
						}
					}
				}
			}) { IsBackground = true }.Start();
			return true;
		}

		public void Pause() {
			paused = true;
		}

		public void Resume() {
			paused = false;
		}

		private static bool WithTempFile(Func<string, bool> use) {
			string path = Path.GetTempFileName();
			try {
				return use(path);
			} finally {
				File.Delete(path);
			}
		}

		// Runs a program and gives what it printed, or null when it failed.
		private static string Run(string program, string arguments) {
			ProcessStartInfo info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
			using (Process process = Process.Start(info)) {
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return process.ExitCode == 0 ? output : null;
			}
		}
	}
}
