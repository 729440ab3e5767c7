/*
 * Checks how the library reports audio inputs and volumes: the list of online inputs, the input
 * list it posts when the input settings change, the microphone gain read through the mixer, and
 * the mute state set by a capture device's wave effect volume. All tests share the fixture's
 * controller. So each test that changes a gain, an environment variable or an event registration
 * puts it back in a finally block. The expected input names are the ones the mixer library reports
 * for its default settings file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace Controllayer.Tests
{
    // Audio inputs and volumes over the AudioControlManager / WaveLib mixer stand-ins (settings in
    // stubs/native/AudioControlManager.ini: two online wave-in devices and an offline "Line In").
    [Collection("Controllayer")]
    public class AudioTests
    {
        private const string UVC = "@device:pnp:\\\\?\\usb#vid_0000&pid_0001&mi_00#standin01#{65e8773d-8f56-11d0-a3b9-00a0c9223196}\\global";
        /// <summary>
        /// Both names are 31 characters long and are compared exactly, so a name one character
        /// longer or shorter fails the list assertions.
        /// </summary>
        private const string HDMI_AUDIO = "HDMI (Stand-in UVC Capture Audi";
        private const string MIC = "Microphone (Stand-in USB Microp";
        /// <summary>
        /// Shared controller from the collection fixture. xUnit runs the tests of one collection
        /// one after another, so the environment-variable and event changes below never overlap.
        /// </summary>
        private readonly ControllayerFixture m_objFixture;

        public AudioTests(ControllayerFixture objFixture)
        {
            m_objFixture = objFixture;
        }

        [Fact]
        public void SoundCardListsTheOnlineAudioInputsByDeviceName()
        {
            object objList = new List<string>();
            Assert.True(m_objFixture.Ctrl.GetCommand(CTRL_CMD.SOUND_CARD, ref objList));

            // the offline "Line In" is dropped; names are the wave-in device names, not the display names
            Assert.Equal(new List<string>() { HDMI_AUDIO, MIC }, (List<string>)objList);
        }

        [Fact]
        public void ChangedAudioInputsArePostedAsMicInfo()
        {
            // A unique file name per run, so a file left over from an earlier failed run cannot
            // clash.
            string strSettings = Path.Combine(Path.GetTempPath(), "svctests-audio-" + Guid.NewGuid().ToString("N") + ".ini");
            // One online input that the default settings lack, so switching to this file is a
            // change the check must report.
            File.WriteAllText(strSettings, "[Headset (Stand-in USB Headset)]\nOnline=1\n");
            BlockingCollection<List<string>> queueMicInfo = new BlockingCollection<List<string>>();
            List<string> listMic;
            // Events arrive on the library's thread. The blocking queue hands each posted list to
            // the test thread, which waits on it with a timeout.
            EventHandler eHandler = (s, e) => queueMicInfo.Add((List<string>)((CtrlArgs)e).CtrlCode);
            // Registered before the command starts the check, so the first change event cannot be
            // missed.
            m_objFixture.Ctrl.RegEvent(CTRL_EVENT_ID.MIC_INFO, eHandler);
            try
            {
                // asking for the external audio inputs starts the library's check of the inputs
                object objList = new List<string>();
                Assert.True(m_objFixture.Ctrl.GetCommand(CTRL_CMD.EXTERN_AUDIO, ref objList));

                // Set only after the check has started, so the check first sees the default inputs
                // and then reports this file's single headset as a change.
                Environment.SetEnvironmentVariable("CONTROLLAYER_AUDIOCONTROLMANAGER_SETTINGS", strSettings);
                Assert.True(queueMicInfo.TryTake(out listMic, 5000));
                Assert.Equal(new List<string>() { "Headset (Stand-in USB Headset)" }, listMic);

                // Clearing the variable brings the default file back, which the check reports as a
                // second change listing the two default inputs.
                Environment.SetEnvironmentVariable("CONTROLLAYER_AUDIOCONTROLMANAGER_SETTINGS", null);
                Assert.True(queueMicInfo.TryTake(out listMic, 5000));
                Assert.Equal(new List<string>() { HDMI_AUDIO, MIC }, listMic);
            }
            finally
            {
                // Reset again here in case an assertion failed before the reset inside the try.
                // The handler is removed so later tests on the shared controller do not feed this
                // queue.
                Environment.SetEnvironmentVariable("CONTROLLAYER_AUDIOCONTROLMANAGER_SETTINGS", null);
                m_objFixture.Ctrl.UnRegEvent(CTRL_EVENT_ID.MIC_INFO, eHandler);
                File.Delete(strSettings);
            }
        }

        [Fact]
        public void MicVolumeAnswersTheGainSetOnTheMicrophoneMixer()
        {
            CAudioMixerCtrl objMixer = new CAudioMixerCtrl();
            // The current gain, kept so the finally block can put it back.
            int nGain = 0;
            Assert.True(objMixer.GetMicphoneVolume(MIC, ref nGain));
            try
            {
                Assert.True(objMixer.SetMicphoneVolume(MIC, 30000));

                // The key names the input to ask about. The command overwrites its value with the
                // gain, here the 30000 set just above.
                object objParam = new Dictionary<string, int>() { { MIC, 0 } };
                Assert.True(m_objFixture.Ctrl.GetCommand(CTRL_CMD.MIC_VOLUME, ref objParam));
                Assert.Equal(new Dictionary<string, int>() { { MIC, 30000 } }, (Dictionary<string, int>)objParam);
            }
            finally
            {
                objMixer.SetMicphoneVolume(MIC, nGain);
            }
        }

        [Fact]
        public void MicVolumeOfAnInputWithoutMixerIsRefused()
        {
            // No mixer matches this name, so the command returns false rather than a gain of 0.
            object objParam = new Dictionary<string, int>() { { "No Such Microphone", 0 } };
            Assert.False(m_objFixture.Ctrl.GetCommand(CTRL_CMD.MIC_VOLUME, ref objParam));
        }

        [Fact]
        public void WaveEffectVolumeZeroMutesAndDefaultRestoresFullVolume()
        {
            CapDevice.CCapDevice objDevice;
            Assert.True(m_objFixture.Ctrl.GetActiveDevice(UVC, out objDevice));

            // A volume of 0 is what AUDIO_MUTE then reports as muted.
            Assert.True(m_objFixture.Ctrl.SetWaveEffectVolume(UVC, 0));
            Assert.True(IsMuted());

            // -1: the device's own volume, which is full volume for a capture device (no video playback)
            Assert.True(m_objFixture.Ctrl.SetWaveEffectVolume(UVC, -1));
            Assert.False(IsMuted());
            // The volume that the -1 call applied, stored on the single-graph device.
            Assert.Equal(100, ((CapDevice.CCapSingleGraphDevice)objDevice).PlaybackAudioVol);
        }

        private bool IsMuted()
        {
            // Keyed by the display name. The command replaces the false placeholder with the
            // device's mute state.
            object objParam = new Dictionary<string, bool>() { { UVC, false } };
            Assert.True(m_objFixture.Ctrl.GetCommand(CTRL_CMD.AUDIO_MUTE, ref objParam));
            return ((Dictionary<string, bool>)objParam)[UVC];
        }
    }
}
