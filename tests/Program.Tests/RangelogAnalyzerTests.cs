/*
 * Drives the RangelogAnalyzer form the way a user would: it writes rangelog.txt in the System
 * Center folder, shows the form, sets nudMinimumDelay, clicks btnAnalyze and reads txtOut. The
 * cases cover a missing rangelog, delays between consecutive events of a terminal at or above the
 * minimum, notes on restarts, per-terminal maximums and unparsable lines. They also cover saving
 * to rangelog.out and keeping the minimum for the next start. Controls are looked up by name in
 * the form's Controls collection, so renaming them or moving them into a container breaks these
 * tests.
 */
using System;
using System.IO;
using System.Windows.Forms;
using AlroVo;
using Xunit;
using Analyzer = global::RangelogAnalyzer.RangelogAnalyzer;

namespace Program.Tests
{
    public class RangelogAnalyzerTests
    {
        private static readonly string NL = Environment.NewLine;

        /// <summary>
        /// Writes the rangelog (or removes it when null), then starts and shows the form as a user
        /// would.
        /// </summary>
        private static Analyzer Start(params string[] rangelog)
        {
            Directory.CreateDirectory(Support.SystemCenterInMyDocuments);
            // File.Delete does not fail on a missing file, so a null rangelog works whether or not
            // one existed.
            if (rangelog == null)
                File.Delete(Support.RangelogFile);
            else
                File.WriteAllLines(Support.RangelogFile, rangelog);

            Analyzer form = new Analyzer();
            form.Show();
            // DoEvents runs the window messages queued by Show before the test reads the controls.
            Application.DoEvents();
            return form;
        }

        private static string Analyze(Analyzer form, decimal minimum)
        {
            ((NumericUpDown)form.Controls["nudMinimumDelay"]).Value = minimum;
            ((Button)form.Controls["btnAnalyze"]).PerformClick();
            // PerformClick runs the click handler before it returns, so the text box already holds
            // the result.
            return form.Controls["txtOut"].Text;
        }

        /// <summary>An event line of terminal snr at clock seconds after midnight of 08/13/2013.</summary>
        private static string Event(int snr, int clock)
        {
            // The listed time is midnight plus clock, not the time field, so clock 1030 shows as
            // 00:17:10.
            return snr + ", " + clock + ".00000, 08/13/2013;15:19:54, 1110M, R07.70";
        }

        [Fact]
        public void Start_WithoutRangelog_ShowsTheNoticeAndDisablesTheButtons()
        {
            using (Analyzer form = Start(null))
            {
                Assert.Contains("NO" + NL + "RANGELOG" + NL + "FOUND", form.Controls["txtOut"].Text);
                Assert.False(form.Controls["btnAnalyze"].Enabled);
                Assert.False(form.Controls["btnSave"].Enabled);
            }
        }

        [Fact]
        public void Analyze_ListsDelaysRestartsAndMaximums()
        {
            // The first "OMSC started" line is not reported as a restart; only the second one is
            // noted.
            using (Analyzer form = Start("OMSC started", Event(7, 1000), Event(7, 1030), "OMSC started"))
            {
                string output = Analyze(form, 20);

                // The delay 1030 - 1000 = 30 is at least the minimum 20 and is listed with the
                // later event's time.
                Assert.Contains("7,  08-13-2013 00:17:10   30.00" + NL, output);
                Assert.Contains("(NOTE: OMSC restarted)", output);
                Assert.Contains("snr 7 MaxDelay =   30.00s", output);
                Assert.EndsWith("done!" + NL, output);
                // Save becomes possible only after an analysis has produced output.
                Assert.True(form.Controls["btnSave"].Enabled);
            }
        }

        [Fact]
        public void Save_WritesTheOutputAndDisablesSave()
        {
            using (Analyzer form = Start(Event(7, 1000), Event(7, 1030)))
            {
                string output = Analyze(form, 0);
                ((Button)form.Controls["btnSave"]).PerformClick();

                // rangelog.out is written next to rangelog.txt with exactly the text shown in
                // txtOut.
                Assert.Equal(output, File.ReadAllText(Path.Combine(Support.SystemCenterInMyDocuments, "rangelog.out")));
                Assert.False(form.Controls["btnSave"].Enabled);
            }
        }

        [Fact]
        public void Analyze_StoresTheMinimumForTheNextStart()
        {
            // Disposing the first form before the second starts lets the stored minimum be read
            // back.
            using (Analyzer form = Start(Event(7, 1000)))
                Analyze(form, 2.5m);

            using (Analyzer form = Start(Event(7, 1000)))
                Assert.Equal(2.5m, ((NumericUpDown)form.Controls["nudMinimumDelay"]).Value);
        }

        [Fact]
        public void Analyze_AppliesTheMeasurementRules()
        {
            // Terminal 1 has delays 10 and 9 with minimum 10, so only the 10 at clock 1010
            // (00:16:50) is listed. Terminal 2 has a rangelog line between 1000 and 1500, so the
            // 500 is not measured, and 1500 to 1512 gives 12 at 00:25:12. Terminal 3 has one
            // event, and the last line is malformed.
            using (Analyzer form = Start(
                Event(1, 1000), Event(1, 1010), Event(1, 1019),
                Event(2, 1000), "rangelog started snr 2 at R07.70", Event(2, 1500), Event(2, 1512),
                Event(3, 1000),
                "34584, 1105, 08/13/2013;15:19:54"))
            {
                string output = Analyze(form, 10);

                // a delay equal to the minimum is listed, a smaller one is not
                Assert.Contains("1,  08-13-2013 00:16:50   10.00" + NL, output);
                Assert.DoesNotContain("9.00", output);
                // a rangelog line is noted, and the terminal's next event starts a new measurement
                Assert.Contains("(NOTE: rangelog restarted snr 2 at R07.70)", output);
                Assert.DoesNotContain("500.00", output);
                Assert.Contains("2,  08-13-2013 00:25:12   12.00" + NL, output);
                // a terminal with a single event, and a line that cannot be parsed
                Assert.Contains("snr 3 MaxDelay =    received only 1 event", output);
                Assert.Contains("(ERROR: Could not parse line: <34584, 1105, 08/13/2013;15:19:54>)", output);
            }
        }

        [Fact]
        public void Analyze_Again_StartsWithNoTerminalsAndNoOMSCStart()
        {
            // Terminal 7 has a single event and terminal 8 has a delay of 30, so both kinds of
            // result are repeated.
            using (Analyzer form = Start("OMSC started", Event(7, 1000), Event(8, 1000), Event(8, 1030)))
            {
                string first = Analyze(form, 0);

                Assert.DoesNotContain("restarted", first);
                // The same output on a second click shows that each analysis starts from empty
                // terminal data and no seen OMSC start.
                Assert.Equal(first, Analyze(form, 0));
            }
        }

        [Fact]
        public void Analyze_WhenTheRangelogIsGone_ShowsTheError()
        {
            using (Analyzer form = Start(Event(7, 1000)))
            {
                // Removing the file after start makes the analysis, not the startup check, meet
                // the missing file.
                File.Delete(Support.RangelogFile);
                string output = Analyze(form, 0);

                Assert.Contains("rangelog.txt", output);
                Assert.DoesNotContain("FOUND", output);
            }
        }
    }
}
