using System;
using SpeechRecognitionLib;

// Speaks a text into a wave file: Example.exe TEXT WAVEFILE [VOICE-INDEX] [FORMAT-INDEX]
static class Program {
	static int Main(string[] args) {
		// The host's part: installing the control, here its stand-in.
		SpeechRecognitionControl.Register();
		SpeechRecognition control = new SpeechRecognition();
		control.InitControl();
		for (int i = 0; i < control.GetVoiceCount(); i++) {
			Console.WriteLine("voice " + i + ": " + control.GetVoiceName(i));
		}
		for (int i = 0; i < control.GetOutputWaveFormatCount(); i++) {
			Console.WriteLine("format " + i + ": " + control.GetOutputWaveFormatName(i));
		}
		if (args.Length > 2) {
			control.SetSelectedVoice(int.Parse(args[2]));
		}
		if (args.Length > 3) {
			control.SetSelectedOutputWaveFormat(int.Parse(args[3]));
		}
		bool written = control.SpeakToWave(args[0], args[1]);
		Console.WriteLine(written ? "wrote " + args[1] : "could not write " + args[1]);
		return written ? 0 : 1;
	}
}
