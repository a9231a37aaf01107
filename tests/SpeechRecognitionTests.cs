/*
 * Exercises the SpeechRecognition control through xUnit tests that compare generated wave files by
 * length or by bytes, read wave header fields, and watch speaker.wav grow to detect audible
 * output. The constructor runs before every test, registering the control and deleting speaker.wav
 * so any growth is measured from zero. Asynchronous playback is checked by polling with Wait
 * rather than through events.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using SpeechRecognitionLib;
using Xunit;

public class SpeechRecognitionTests {
	private readonly SpeechRecognition control;

	public SpeechRecognitionTests() {
		SpeechRecognitionControl.Register();
		control = new SpeechRecognition();
		File.Delete("speaker.wav");
	}

	/// <summary>
	/// Returns 0 when the file is absent, so callers can wait for "&gt; 0" right after deleting it.
	/// </summary>
	private static long SpeakerLength() {
		return File.Exists("speaker.wav") ? new FileInfo("speaker.wav").Length : 0;
	}

	// Polls the speaker for at most ten seconds until the condition holds.
	private static bool Wait(Func<bool> condition) {
		Stopwatch watch = Stopwatch.StartNew();
		while (!condition() && watch.Elapsed.TotalSeconds < 10) {
			Thread.Sleep(50);
		}
		// Checks once more after the loop so a condition met at the timeout still counts;
		// otherwise returns false after about ten seconds.
		return condition();
	}

	[Fact]
	public void SelectedVoiceChangesTheSpeech() {
		// The voice list stays empty until InitControl is called.
		Assert.Equal(0, control.GetVoiceCount());
		control.InitControl();
		int english = Enumerable.Range(0, control.GetVoiceCount()).First(i => control.GetVoiceName(i) == "English_(Great_Britain)");
		Assert.True(control.SpeakToWave("Good morning", "default.wav"));
		// The neighbouring index gives some other voice, whose output length must differ from the
		// default, while English must match the default.
		control.SetSelectedVoice(english - 1);
		Assert.True(control.SpeakToWave("Good morning", "other.wav"));
		control.SetSelectedVoice(english);
		Assert.True(control.SpeakToWave("Good morning", "english.wav"));
		Assert.Equal(new FileInfo("default.wav").Length, new FileInfo("english.wav").Length);
		Assert.NotEqual(new FileInfo("default.wav").Length, new FileInfo("other.wav").Length);
	}

	[Fact]
	public void WaveHeaderShowsTheSelectedFormat() {
		for (int i = 0; i < control.GetOutputWaveFormatCount(); i++) {
			control.SetSelectedOutputWaveFormat(i);
			Assert.True(control.SpeakToWave("Hello", "format.wav"));
			byte[] wave = File.ReadAllBytes("format.wav");
			// Reads the standard WAV header: sample rate at byte 24, bits per sample at 34,
			// channel count at 22. For 44100 Hz, 16 bits and one channel this gives "44kHz 16Bit
			// Mono", because integer division drops the remainder.
			string name = BitConverter.ToInt32(wave, 24) / 1000 + "kHz " + BitConverter.ToInt16(wave, 34) + "Bit "
				+ (BitConverter.ToInt16(wave, 22) == 1 ? "Mono" : "Stereo");
			Assert.Equal(control.GetOutputWaveFormatName(i), name);
		}
	}

	[Fact]
	public void SpeakFromTextToWaveReadsTheTextFile() {
		File.WriteAllText("text.txt", "Hello world");
		Assert.True(control.SpeakFromTextToWave("text.txt", "fromtext.wav"));
		Assert.True(control.SpeakToWave("Hello world", "fromstring.wav"));
		Assert.Equal(new FileInfo("fromstring.wav").Length, new FileInfo("fromtext.wav").Length);
		// A missing input file yields false rather than an exception.
		Assert.False(control.SpeakFromTextToWave("missing.txt", "missing.wav"));
	}

	[Fact]
	public void SpeakingReachesTheSpeaker() {
		File.WriteAllText("text.txt", "Hello world");
		Assert.True(control.Speak("Hello"));
		Assert.True(Wait(() => SpeakerLength() > 0));
		// Deleting resets SpeakerLength to 0, so the next wait proves SpeakFromText wrote new
		// output.
		File.Delete("speaker.wav");
		Assert.True(control.SpeakFromText("text.txt"));
		Assert.True(Wait(() => SpeakerLength() > 0));
		Assert.False(control.SpeakFromText("missing.txt"));
	}

	[Fact]
	public void SpeakFromWaveFilePlaysTheWholeWave() {
		Assert.True(control.SpeakToWave("Hello", "hello.wav"));
		Assert.True(control.SpeakFromWaveFile("hello.wav"));
		// Waits until the speaker holds exactly as many bytes as the source, then compares them
		// byte for byte.
		Assert.True(Wait(() => SpeakerLength() == new FileInfo("hello.wav").Length));
		Assert.Equal(File.ReadAllBytes("hello.wav"), File.ReadAllBytes("speaker.wav"));
		Assert.False(control.SpeakFromWaveFile("missing.wav"));
	}

	[Fact]
	public void PauseHoldsTheSpeakerAndResumeLetsItGoOn() {
		Assert.True(control.Speak("One two three four five six seven eight nine ten eleven twelve"));
		Assert.True(Wait(() => SpeakerLength() > 0));
		control.Pause();
		// The first sleep lets buffered output settle, and the sample taken 500 ms later must be
		// unchanged while paused.
		Thread.Sleep(300);
		long held = SpeakerLength();
		Thread.Sleep(500);
		Assert.Equal(held, SpeakerLength());
		control.Resume();
		Assert.True(Wait(() => SpeakerLength() > held));
	}

	[Fact]
	public void AboutBoxNamesTheControl() {
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		// AboutBox output is captured by redirecting Console.Out, and the original writer is
		// restored before asserting.
		Console.SetOut(output);
		new SpeechRecognitionClass().AboutBox();
		Console.SetOut(console);
		Assert.Contains("SpeechRecognition", output.ToString());
	}
}
