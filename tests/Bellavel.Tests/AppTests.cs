/*
 * Tests drive the app through the runner's host, the way a user would. Most tests start or connect
 * and then tap views by id name or text, rows by index, or dialog buttons. After each step they
 * wait with Expect until some text shows in the screen dump, then check the dump, the lines the
 * host printed, the preferences file under the test's home folder, or the app's own objects. Every
 * test sets BELLAVEL_HOME to its own temporary folder. Environment variables are shared by the
 * whole process, so the assembly turns off parallel tests.
 */
using System;
using System.IO;
using System.Linq;
using Bellavel.Runner;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bellavel.Tests
{
    // Jobs run through the start program's host, as the README starts the app, on the stand-ins' data.
    public class AppTests
    {
        // The device stand-in is native code: it reads its settings from the C environment.
        [System.Runtime.InteropServices.DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        [System.Runtime.InteropServices.DllImport("libc")] static extern int unsetenv(string name);

        public readonly Host Host;
        readonly System.Collections.Generic.List<string> printed = new System.Collections.Generic.List<string>();
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh folder name. The "N"
        /// format gives 32 hex digits without dashes. The folder is not created here: tests that
        /// write files into it call Directory.CreateDirectory first.
        /// </summary>
        readonly string home = Path.Combine(Path.GetTempPath(), "bellavel-test-" + Guid.NewGuid().ToString("N"));

        public AppTests()
        {
            // Everything the host prints is collected here instead of going to the console. Tests
            // then search these lines, for example for the "started:" line of a launched intent or
            // a line starting with "crash".
            Host = new Host(printed.Add);
            // The constructor resets variables that earlier tests may have set. BELLAVEL_BLUETOOTH
            // goes back to the default scan data. BELLAVEL_DEVICE is removed with libc's unsetenv
            // because it was set with setenv; on Unix, Environment.SetEnvironmentVariable changes
            // only the managed copy.
            Environment.SetEnvironmentVariable("BELLAVEL_HOME", home);
            Environment.SetEnvironmentVariable("BELLAVEL_BLUETOOTH", null);
            unsetenv("BELLAVEL_DEVICE");
        }

        /// <summary>
        /// Polls the screen until the text appears. On a timeout the assertion message includes the
        /// whole current screen, so a failure shows what was visible instead.
        /// </summary>
        void Expect(string text, int timeoutMs = 10000) => Assert.True(Host.WaitFor(text, timeoutMs), "missing " + text + " in\n" + Host.Screen());

        /// <summary>
        /// Reaches the connected state. It waits for the Scan button, scans, waits until the first
        /// found device's row shows its address, and taps row 0. The info_text view only appears
        /// once the device info screen is up.
        /// </summary>
        public void Connect()
        {
            Host.Start();
            Expect("'Scan'");
            Host.Tap("Scan");
            Expect("'B8:27:EB:3F:2A:10'");
            Host.TapRow(0);
            Expect("info_text");
        }

        // Starts the patch in row n of collection c from the collections tab.
        public void StartPatch(int c, string name)
        {
            Connect();
            Host.Tap("collections_tab");
            // Waits until the collections list has loaded before tapping row c. Otherwise TapRow
            // could find no rows and return false.
            Expect("'2 patches'");
            Host.TapRow(c);
            Expect("'" + name + "'");
            Host.Tap(name);
            Expect("patchWebView");
            // The view named left starts the selected patch.
            // StartedPatchShowsInTheActiveTabAndConsole toggles it again to stop playback.
            Host.Tap("left");
        }

        [Fact]
        public void LauncherShowsTheStartScreen()
        {
            Host.Start();
            Assert.Equal("MainActivity", Host.Current.GetType().Name);
            // The screen dump prints a view as its id name, its class name and its text in quotes,
            // so this matches the Scan button by all three.
            Expect("scan Button 'Scan'");
            Assert.Contains("About", Host.Screen());
            // The launcher also registers a crash-reporting kit with the Fabric SDK when it
            // starts.
            Assert.Contains(IO.Fabric.Sdk.Android.Fabric.Kits, k => k is Com.Crashlytics.Android.Crashlytics);
        }

        [Fact]
        public void TabsSwitchAndBackFollowsTheStack()
        {
            Connect();
            Host.Tap("collections_tab");
            Expect("'Synths'");
            Host.TapRow(0);
            Expect("'Bright Keys'");
            Host.Back();
            // Back from a collection's patch list returns to the collections list, where a row
            // shows the count of one collection's patches.
            Expect("'3 patches'");
            Host.Tap("home_tab");
            Expect("info_text");
            Host.Back();
            // Back on the home tab leaves the device screen in place. Because Back runs through
            // Step and settles, no Expect is needed before the check.
            Assert.Contains("info_text", Host.Screen());
        }

        [Fact]
        public void ScanListsNamedDevicesOnly()
        {
            Host.Start();
            Host.Tap("Scan");
            Expect("'BellaVel Studio'");
            Assert.Contains("'BellaVel 3F2A'", Host.Screen());
            Assert.DoesNotContain("5C:F3:70:11:22:33", Host.Screen());

            // A device that a scan finds twice is listed once.
            string bt = Path.Combine(home, "bt.json");
            Directory.CreateDirectory(home);
            // Lists the same name and address twice, so the scan reports one device two times.
            File.WriteAllText(bt, "{\"enabled\": true, \"devices\": [{\"name\": \"BellaVel 3F2A\", \"address\": \"B8:27:EB:3F:2A:10\"}, {\"name\": \"BellaVel 3F2A\", \"address\": \"B8:27:EB:3F:2A:10\"}]}");
            Environment.SetEnvironmentVariable("BELLAVEL_BLUETOOTH", bt);
            // Start resets the host and the Bluetooth adapter before launching again, so the new
            // scan file takes effect without a new process.
            Host.Start();
            Host.Tap("Scan");
            Expect("'B8:27:EB:3F:2A:10'");
            // The address is matched with its quotes, so exactly one view's text may be that
            // address.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(Host.Screen(), "'B8:27:EB:3F:2A:10'"));
        }

        [Fact]
        public void ConnectShowsDeviceInfoAndIsOfferedNextStart()
        {
            Connect();
            Expect("Server version 1.2.0, hardware version v1.1, serial number PB-000231; IP addresses 192.0.2.10 fd00::10");
            Assert.Contains("collections_tab", Host.Screen());
            // The second Start shows the last device's name from the saved preferences, and the
            // connect button reconnects without a scan.
            Host.Start();
            Expect("text TextView 'BellaVel 3F2A'");
            Host.Tap("connect");
            Expect("info_text");
        }

        // The start program ends, as Android ends the app's process, while the connection's reader still waits.
        [Theory]
        [InlineData("tap scan\nrow 0\nwait 300\nquit\n")]
        [InlineData("tap scan\nrow 0\nwait 300\n")]
        public void StartProgramEndsWithADeviceConnected(string commands)
        {
            // Runs the runner's assembly as its own process, so that Environment.Exit ends a real
            // process and not the test host.
            var start = new System.Diagnostics.ProcessStartInfo("dotnet", "\"" + typeof(Host).Assembly.Location + "\"")
            { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["BELLAVEL_HOME"] = home;
            using var program = System.Diagnostics.Process.Start(start);
            // Standard output is read asynchronously before any input is written. If the child's
            // output pipe filled up while nobody read it, the child could block and never exit.
            var output = program.StandardOutput.ReadToEndAsync();
            program.StandardInput.Write(commands);
            // Closing standard input makes ReadLine return null. The second case relies on this to
            // leave the command loop without a quit command.
            program.StandardInput.Close();
            bool ended = program.WaitForExit(15000);
            // On a timeout the whole process tree is killed so that no runner keeps running after
            // the test. The assertion below still reports the failure.
            if (!ended) program.Kill(true);
            Assert.True(ended, "the program did not end");
            Assert.Equal(0, program.ExitCode);
            Assert.Contains("info_text", output.Result);
        }

        // A request still waiting when the device shuts down fails, and so does one sent from its
        // continuation after the connection is gone.
        [Fact]
        public void RequestsEndWhenTheConnectionEnds()
        {
            Connect();
            var client = ((bellavel.MainActivity)Host.Current).BellaVel();
            System.Threading.Tasks.Task<EventArgs> waiting = null, unsent = null;
            // The request is sent from the first data event after connecting. The continuation is
            // set to run synchronously when that request ends, so the second request is sent right
            // as the connection goes down.
            client.StdStreamDataReceived += (o, e) =>
            {
                if (waiting != null) return;
                waiting = client.getValueAsync((int)nornevel.ValueId.VALUE_SYSTEM_STATUS, 0);
                waiting.ContinueWith(t => unsent = client.getValueAsync((int)nornevel.ValueId.VALUE_SYSTEM_STATUS, 0), System.Threading.Tasks.TaskContinuationOptions.ExecuteSynchronously);
            };
            // Shutting the device down ends the connection. The app then falls back to the scan
            // screen, which the next line waits for.
            client.execSystemAction(nornevel.SystemAction.SYS_ACTION_SHUTDOWN, new nornevel.Value());
            Expect("'Scan'");
            Assert.True(waiting.Wait(5000), "the waiting request never ended");
            // A null task means the continuation never ran. A result of -1 shows that the request
            // sent after the connection ended failed instead of hanging.
            Assert.True(unsent != null && unsent.Wait(5000), "the request that was not sent never ended");
            Assert.Equal(-1, ((nornevel.GenericResponseArgs)unsent.Result).Result);
            Assert.DoesNotContain(printed, l => l.StartsWith("crash"));
        }

        [Fact]
        public void ConnectFailuresShowTheirMessages()
        {
            string bt = Path.Combine(home, "bt.json");
            Directory.CreateDirectory(home);
            // Stores a last device in preferences. Each value is kept as a pair of type and text,
            // so the start screen offers a connect button.
            File.WriteAllText(Path.Combine(home, "preferences.json"), "{\"device_name\":[\"string\",\"Gone\"],\"device_address\":[\"string\",\"00:11\"]}");
            Environment.SetEnvironmentVariable("BELLAVEL_BLUETOOTH", bt);
            // The first case has Bluetooth off and no permission to turn it on. The second has
            // Bluetooth on but no devices, so connecting to the saved address fails.
            File.WriteAllText(bt, "{\"enabled\": false, \"allowEnable\": false, \"devices\": []}");
            Host.Start();
            Host.Tap("connect");
            Expect("Bluetooth is turned off");
            File.WriteAllText(bt, "{\"enabled\": true, \"devices\": []}");
            Host.Start();
            Host.Tap("connect");
            Expect("Could not connect to the device");

            File.WriteAllText(Path.Combine(home, "preferences.json"), "{}");
            Environment.SetEnvironmentVariable("BELLAVEL_BLUETOOTH", null);
            var device = Path.Combine(home, "device");
            // Copies every device file from the build output into the home folder, turning
            // compatible=1 into compatible=0. It then points the native code at the copy, so the
            // connection succeeds but the compatibility check fails.
            foreach (var f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "device"), "*", SearchOption.AllDirectories))
            {
                var to = Path.Combine(device, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "device"), f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.WriteAllText(to, File.ReadAllText(f).Replace("compatible=1", "compatible=0"));
            }
            setenv("BELLAVEL_DEVICE", device, 1);
            Host.Start();
            Host.Tap("Scan");
            Expect("'B8:27:EB:3F:2A:10'");
            Host.TapRow(0);
            Expect("not compatible");
        }

        [Fact]
        public void CollectionsShowCategoriesWithCounts()
        {
            Connect();
            Host.Tap("collections_tab");
            Expect("'Synths'");
            Assert.Contains("'3 patches'", Host.Screen());
            // Refresh pulls the first visible SwipeRefreshLayout and returns false if there is
            // none. The reload then shows a category that was not listed before.
            Assert.True(Host.Refresh());
            Expect("'Effects'");
        }

        [Fact]
        public void PatchesAreSortedAndSearchFilters()
        {
            Connect();
            Host.Tap("collections_tab");
            Expect("'Synths'");
            Host.TapRow(0);
            Expect("'Bright Keys'");
            var screen = Host.Screen();
            // The patches must appear sorted by name: 'Acid Bass' before 'Aurora Pad' before
            // 'Bright Keys' in the dump.
            Assert.True(screen.IndexOf("'Acid Bass'") < screen.IndexOf("'Aurora Pad'") && screen.IndexOf("'Aurora Pad'") < screen.IndexOf("'Bright Keys'"));
            // Only patches that match "piano" remain, which here is 'Bright Keys' alone.
            Host.Type("searchText", "piano");
            Expect("'Bright Keys'");
            Assert.DoesNotContain("'Acid Bass'", Host.Screen());
            // Back first clears the search and stays on the list; the collections list ('Synths')
            // is still on screen with the full patch list.
            Host.Back();
            Expect("'Acid Bass'");
            Assert.Contains("'Synths'", Host.Screen());

            // Back after the app was away and came back clears the search box too.
            Host.Type("searchText", "piano");
            Expect("'Bright Keys'");
            // Return fails while the activity is resumed, so both being true shows that Home
            // really paused it.
            Assert.True(Host.Home() && Host.Return());
            Host.Back();
            Expect("'Acid Bass'");
            // An empty EditText dumps its hint in parentheses, so '(Search)' means the box was
            // cleared.
            Assert.Contains("searchText EditText '(Search)'", Host.Screen());
        }

        [Fact]
        public void TagsSearchTheirCollection()
        {
            Connect();
            Host.Tap("collections_tab");
            Expect("'Synths'");
            Host.TapRow(0);
            Expect("'Aurora Pad'");
            Host.Tap("Aurora Pad");
            Expect("patchWebView");
            Host.Tap("ambient");
            // Tapping a tag on the patch screen goes back to the patch list with the tag typed
            // into the search box.
            Expect("searchText EditText 'ambient'");
            Assert.DoesNotContain("'Acid Bass'", Host.Screen());
            Host.Back();
            Expect("'Acid Bass'");
            // Tapping the text bass on the list screen likewise fills the search box with it and
            // filters out patches without that tag.
            Host.Tap("bass");
            Expect("searchText EditText 'bass'");
            Assert.DoesNotContain("'Aurora Pad'", Host.Screen());
            // Only the list on screen listens, however often its view was made.
            Assert.Single(((bellavel.MainActivity)Host.Current).SearchForPatches.GetInvocationList());
        }

        [Fact]
        public void StartedPatchShowsInTheActiveTabAndConsole()
        {
            StartPatch(1, "Tape Delay");
            Host.Tap("active_tab");
            Expect("'Tape Delay'");
            Host.Tap("console_tab");
            Expect("Starting Tape Delay");
            Host.Back();
            // ImageViews dump their drawable as @name. A stop icon means the patch is playing, and
            // pressing left again switches it to play.
            Expect("icon ImageView @stop");
            Host.Tap("left");
            Expect("icon ImageView @play");
        }

        [Fact]
        public void DeviceActionsUsbImportDocumentationHelpDisconnect()
        {
            Connect();
            Host.Tap("Import from USB");
            Expect("-- dialog: Import from USB?");
            Host.Tap("Yes");
            Expect("'Import done: 0 new patches'");
            Assert.Contains("title TextView 'Import from USB'", Host.Screen());
            Host.Tap("close");
            Expect("info_text");
            Host.Tap("View documentation");
            // Tap settles before returning, so the print of the started view intent is already in
            // printed.
            Assert.Contains(printed, l => l.StartsWith("started: android.intent.action.VIEW http"));
            Host.Tap("Help");
            Expect("Remote control for your sound device");
            Host.Back();
            Host.Tap("Disconnect");
            Expect("'Scan'");
        }

        [Fact]
        public void FailedStartAndDelete()
        {
            StartPatch(0, "Acid Bass");
            Expect("-- snackbar: Failed to start the patch");
            // Waits longer than the snackbar stays on screen, then settles so that its removal has
            // run.
            System.Threading.Thread.Sleep(1500);
            Host.Settle();
            Assert.DoesNotContain("-- snackbar", Host.Screen());
            Host.Tap("right");
            Expect("-- dialog");
            // Taps the dialog's first button by its text. The buttons line starts with "buttons:
            // ", which is 9 characters, and the texts are separated by " | ", so "buttons: X | Y"
            // gives X.
            Host.Tap(Host.Screen().Split('\n').First(l => l.StartsWith("buttons:")).Substring(9).Split(" | ")[0]);
            Expect("'Aurora Pad'");
            Assert.DoesNotContain("'Acid Bass'", Host.Screen());
        }

        [Fact]
        public void KnobsShowTheActivePatchParameters()
        {
            StartPatch(0, "Aurora Pad");
            Expect("'Cutoff'");
            Assert.Contains("valueText TextView '0.5'", Host.Screen());
            Assert.Contains("'Voices'", Host.Screen());
            // No view has the whole text "seekBar#1", so Find picks the second match (index 1) of
            // seekBar.
            Host.Tap("seekBar#1");
            Expect("valueText TextView '0.96'");
            Host.Back();
            Host.Tap("action_tab");
            // The dump indents children beneath their parent, so this string requires the value
            // line to follow the 'Resonance' label directly.
            Expect("'Resonance'\n      valueText TextView '0.96'");
            Assert.Contains("valueText TextView '0.5'", Host.Screen());

            Host.Tap("MIDI mapping");
            Expect("knob_mapping_value TextView '71'");
            // Each redraw replaces the controls' handlers on their parameters.
            foreach (var parameter in ((bellavel.MainActivity)Host.Current).racksModel.CurrentPage().Parameters)
            {
                // A single handler each shows that redrawing the page removed the old controls'
                // handlers.
                Assert.Single(parameter.ValueChanged.GetInvocationList());
                Assert.Single(parameter.MappingChanged.GetInvocationList());
            }
            // Clears the second mapping: 71 disappears and 74 stays. Tap settles, so the check
            // needs no wait.
            Host.Tap("Clear#1");
            Assert.DoesNotContain("'71'", Host.Screen());
            Assert.Contains("knob_mapping_value TextView '74'", Host.Screen());

            ((bellavel.MainActivity)Host.Current).BellaVel().loadPresetAsync("bright").Wait();
            // The preset arrives from the device while the page is shown; its values replace the
            // old ones and the page no longer has 'Resonance'.
            Expect("valueText TextView '0.9'");
            Assert.DoesNotContain("'Resonance'", Host.Screen());
        }

        [Fact]
        public void PianoShowsForKeyboardPatches()
        {
            StartPatch(0, "Bright Keys");
            Expect("name TextView 'B3'");
            Assert.Contains("name TextView 'C2'", Host.Screen());
            // "+" moves the keyboard up one octave, so both the lowest and the highest key labels
            // move by one octave.
            Host.Tap("+");
            Expect("name TextView 'B4'");
            Assert.Contains("name TextView 'C3'", Host.Screen());
            Assert.Contains("name TextView 'Bright Keys'", Host.Screen());
            // The new octave is saved in preferences.json as a type and value pair.
            Assert.Contains("\"CurrentOctaveTag\":[\"int\",\"6\"]", File.ReadAllText(Path.Combine(home, "preferences.json")));

            var notes = new System.Collections.Concurrent.ConcurrentQueue<string>();
            var client = ((bellavel.MainActivity)Host.Current).BellaVel();
            client.ValueChangedReceived += (o, e) => { if (e.ValueId == (int)nornevel.ValueId.VALUE_NOTE_CHANGED) notes.Enqueue(e.Argument + ":" + e.Value.GetInt()); };
            Host.Tap("A4");
            Host.Settle();
            // In standard MIDI numbering, note 69 is A4. The note must arrive with a nonzero
            // value, meaning the key was pressed.
            Assert.True(notes.Any(n => n.StartsWith("69:") && n != "69:0"), string.Join(",", notes) + "\n" + Host.Screen());
            // 67 is G4. A note played from the client must mark the matching key as pressed, and
            // its label appears within the three dump lines starting at the pressed FrameLayout.
            client.playMidiNoteAsync(67, 100).Wait();
            Expect("FrameLayout [pressed]");
            var lines = Host.Screen().Split('\n').ToList();
            Assert.Contains("'G4'", string.Join("\n", lines.Skip(lines.FindIndex(l => l.EndsWith("FrameLayout [pressed]"))).Take(3)));
        }

        [Fact]
        public void ParametersDialogListsMidiControls()
        {
            StartPatch(1, "Hall Reverb");
            Expect("-- dialog");
            // The dialog that opens on this patch's start is answered with its first button. The
            // patch's options then list each parameter's MIDI controller.
            Host.Tap(Host.Screen().Split('\n').First(l => l.StartsWith("buttons:")).Substring(9).Split(" | ")[0]);
            Expect("'Hall Reverb'");
            Host.Tap("options");
            Expect("Mix: CC 91");
        }
    }
}
