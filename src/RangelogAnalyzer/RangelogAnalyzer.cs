/*
 * Windows Forms tool that reads the range log line by line and reports, per snr, the time gaps
 * between consecutive events. btnAnalyze_Click picks a handler for each line by its prefix: OMSC
 * lines note program restarts, 'rangelog' lines note restarts of one snr and stop the next gap
 * from being measured, and all other lines are parsed as events. Gaps at or above the minimum from
 * nudMinimumDelay are printed, and each snr's largest gap is kept in delayInfosPerDevice. Both
 * that dictionary and firstOMSCStart are reset at the start of each analysis. The minimum delay is
 * stored in a file and read back when the form opens.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using AlroVo;

namespace RangelogAnalyzer
{
	internal static class Program
	{
		/// <summary>
		/// Der Haupteinstiegspunkt für die Anwendung.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new RangelogAnalyzer());
		}
	}

	public partial class RangelogAnalyzer : Form
	{
		#region DelayInfo

		/// <summary>
		/// State per snr. MaxDelayMs is the largest gap so far, DateTime is the event that ended
		/// that gap, and PreviousEntry is the last event. A PreviousEntry of DateTime.MaxValue
		/// means a restart came in between, so the next gap is not measured.
		/// </summary>
		private class DelayInfo
		{
			public int MaxDelayMs;
			public DateTime DateTime;
			public DateTime PreviousEntry;

			/// <summary>
			/// MaxDelayMs starts at 0 and rises only on a gap longer than zero. An entry left at 0
			/// is listed as having only one event.
			/// </summary>
			public DelayInfo( int ms, DateTime dateTime )
			{
				this.MaxDelayMs = ms;
				this.DateTime = dateTime;
				this.PreviousEntry = dateTime;
			}
		}

		#endregion

		/// <summary>
		/// True until the first OMSC line of an analysis; only later OMSC lines are printed as
		/// restarts.
		/// </summary>
		private bool firstOMSCStart = true;
        private Dictionary<int, DelayInfo> delayInfosPerDevice = new Dictionary<int, DelayInfo>();

		public RangelogAnalyzer()
		{
            this.InitializeComponent();
            this.InitializeForm();
		}

		private void InitializeForm()
		{
            decimal minDelay = 0;

            BinaryReader br = null;
		    try
		    {
                // read the previously stored minimum delay
                br = new BinaryReader(new FileStream(Path.Combine(AlroVo.Support.SystemCenterInMyDocuments,"analyzer"), FileMode.Open));
                // If the file is missing or unreadable, the exception is logged and the minimum
                // stays 0, which prints every gap.
                minDelay = br.ReadDecimal();
            }
            catch (Exception ex)
            {
                ZalmetroLog.WriteLine(ex.ToString());
            }
		    finally
		    {
                if (br != null)
                    br.Close();
            }

            this.nudMinimumDelay.Value = minDelay;
		}

        /// <summary>
        /// Milliseconds become seconds with two decimals and a '.' separator whatever the culture,
        /// so 1234 gives '1.23'.
        /// </summary>
        private string MakeCentiSecsText( int totalMs )
        {
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";

            return (totalMs/1000.0d).ToString("0.00", nfi);
        }

        /// <summary>
        /// Replaces all output with the message in large, bold, centered text.
        /// </summary>
        private void OutError( string error )
        {
            this.txtOut.Clear();
            this.txtOut.Font = new Font(this.txtOut.Font.FontFamily, 20, FontStyle.Bold);
            this.txtOut.TextAlign = HorizontalAlignment.Center;
            this.txtOut.AppendText(error + Environment.NewLine);
        }

		private void OutFooter()
		{
			this.txtOut.AppendText(Environment.NewLine + "done!"+Environment.NewLine);
		}

		private void OutHeader()
		{
			// Assigning Text discards the output of any earlier analysis.
			this.txtOut.Text = Environment.NewLine + "**** GALVONIA - RANGELOG RESULTS ****" + Environment.NewLine;

            string minSec = String.Format("{0:0.00}", this.nudMinimumDelay.Value);

		    this.txtOut.AppendText("(list all events where a delay of >= " + minSec + " seconds happened):"+Environment.NewLine+Environment.NewLine);

		    this.txtOut.AppendText("-------------------------------------"+Environment.NewLine 
                                 + "snr      date       time    delay[s]" + Environment.NewLine 
                                 + "-------------------------------------"+Environment.NewLine);
		}

        private void OutListOfMaxDelays()
        {
            this.txtOut.AppendText(Environment.NewLine + "-----------------------------------------------------" 
                                 + Environment.NewLine + " MaximumDelay list"
                                 + Environment.NewLine + "-----------------------------------------------------"
                                 + Environment.NewLine);

		    // A MaxDelayMs of 0 means no gap above zero was recorded for that snr, for example an
		    // snr seen only once.
		    foreach ( KeyValuePair<int,DelayInfo> kvp in this.delayInfosPerDevice )
		    {
                if ( kvp.Value.MaxDelayMs > 0 )
                    this.txtOut.AppendText("snr " + kvp.Key + " MaxDelay =   " + MakeCentiSecsText(kvp.Value.MaxDelayMs) + "s, at " + kvp.Value.DateTime + Environment.NewLine);
                else
                    this.txtOut.AppendText("snr " + kvp.Key + " MaxDelay =    received only 1 event" + Environment.NewLine );
            }
        }

		private void OutOMSCStart( string line )
		{
			// Later OMSC lines are printed with 're' inserted after the first word, so 'OMSC
			// started' becomes '(NOTE: OMSC restarted)'.
			if ( this.firstOMSCStart == false )
			{
				int firstSpacePos = line.IndexOf(' ') + 1;

				// IndexOf returns -1 when there is no space, which makes firstSpacePos 0.
				if ( firstSpacePos > 0 )
					this.txtOut.AppendText("(NOTE: " + line.Substring(0, firstSpacePos) + "re" + line.Substring(firstSpacePos) + ")" + Environment.NewLine);
				else
					this.txtOut.AppendText("(ERROR: Could not parse line: <" + line + ">)" + Environment.NewLine);
			}

			this.firstOMSCStart = false;
		}

        private void OutRangelog(string line)
        {
            bool noError = true;
            try
            {
                //////////////////////////////
                // line like this:
                // 34584, 1105.76750, 08/13/2013;15:19:54, 1110M, R07.70
                //
                int snr = 0;
                DateTime timeStamp = DateTime.MinValue;

                // get snr value from logfile
                int firstComma = line.IndexOf(',');
                // noError carries each step's result, so a line that fails any step is reported
                // once at the end.
                if ((noError = firstComma > -1))
                    noError = int.TryParse(line.Substring(0, firstComma), out snr);

                if (noError)
                {
                    // the clock value after the first comma needs a decimal point
                    int minPositionForSecondDatetime = line.IndexOf('.', firstComma);
                    // The dot must be more than 4 characters past the first comma. In the sample
                    // line the comma is at index 5 and the dot at index 11, a difference of 6.
                    bool secondDatetime = (minPositionForSecondDatetime > -1) && (minPositionForSecondDatetime - firstComma > 4);

                    noError = secondDatetime;

                    if (secondDatetime)
                    {
                        // the date follows the comma after the clock value
                        int timedatePos = line.IndexOf(',', minPositionForSecondDatetime);
                        if ((noError = timedatePos > -1))
                        {
                            NumberFormatInfo nfi = new NumberFormatInfo();
                            nfi.NumberDecimalSeparator = ".";

                            // get clock seconds out of RangelogLine
                            double clock = Double.Parse(line.Substring(firstComma + 2, timedatePos - firstComma - 2), nfi);

                            // get date (MM/dd/yyyy) out of RangelogLine
                            int month = Int32.Parse(line.Substring(timedatePos + 2, 2));
                            // Day and year sit at fixed offsets 5 and 8 after the comma, which
                            // assumes the 'MM/dd/yyyy' form follows a comma and a space.
                            int day = Int32.Parse(line.Substring(timedatePos + 5, 2));
                            int year = Int32.Parse(line.Substring(timedatePos + 8, 4));
                            DateTime dt = new DateTime(year, month, day);

                            // The timestamp is midnight of that date plus the clock value in
                            // seconds; the time after ';' is not read. The sample's 1105.7675
                            // gives 00:18:25.7675.
                            timeStamp = dt.AddSeconds(clock);
                        }
                    }
                }

                // only do this if the line could be parsed
                if (noError)
                {
                    DelayInfo di;

                    // this makes a dictionary index for every new terminal identified, and if there
                    // is already one, the maximum delay is calculated - therefore also the date and
                    // the timestamp is stored
                    if (!this.delayInfosPerDevice.TryGetValue(snr, out di))
                        this.delayInfosPerDevice.Add(snr, new DelayInfo(0, timeStamp));
                    else
                    {
                        // if no restart was noted for this snr right before, calc delay
                        if (di.PreviousEntry != DateTime.MaxValue)
                        {
                            // get delay from last event (of this terminal) and the current event
                            TimeSpan delay = (timeStamp - di.PreviousEntry);

                            // save this, if the current one is bigger than the previous one
                            if (di.MaxDelayMs < delay.TotalMilliseconds)
                            {
                                // The cast truncates, so a gap of 2345.9 ms is stored as 2345.
                                di.MaxDelayMs = (int) delay.TotalMilliseconds;
                                di.DateTime = timeStamp;
                            }

                            // if the delay is above the minimum is wanted, put the delay of this current 
                            // event into the Out-Display
                            if (delay.TotalMilliseconds >= (double) this.nudMinimumDelay.Value*1000.0d)
                                this.txtOut.AppendText(
                                    snr + ",  " + String.Format("{0:MM-dd-yyyy HH:mm:ss}", timeStamp) + "   " +
                                    this.MakeCentiSecsText((int) delay.TotalMilliseconds) + Environment.NewLine);
                        }
                        // Set even when no gap was measured, so after a restart the next event
                        // measures from this one.
                        di.PreviousEntry = timeStamp;
                    }
                }
                
                }
            catch
            {
                // Any exception while parsing, such as a bad number or an impossible date, counts
                // as an unparsable line.
                noError = false;
            }

		    if ( !noError )
		        this.txtOut.AppendText("(ERROR: Could not parse line: <" + line + ">)" + Environment.NewLine);
		}

		private void OutRangeLogEvent( string line )
		{
            // handles a 'rangelog' event line of a terminal: notes a restart and
            // makes the next event of this terminal start a new delay measurement
		    bool noError = true;
            
            // find snr in line
		    int snrTagPos = line.IndexOf("snr ");
		    if ( (noError = snrTagPos > -1))
            {
                // find position for space directly after snr value
                int spacePosAfterSnrTag = line.IndexOf(' ', snrTagPos + 4);
                if ( (noError = spacePosAfterSnrTag > -1))
                {
                    // try to parse the snr (added 4, the length of "snr " to start position)
                    int snr;
                    // The snr is the text between 'snr ' and the next space, so 'rangelog snr 123
                    // started' gives 123.
                    if ( int.TryParse( line.Substring(snrTagPos + 4, spacePosAfterSnrTag - snrTagPos - 4), out snr ) )
                    {
                        // get DelayInfo from dictionary
                        if ( ! this.delayInfosPerDevice.ContainsKey(snr))
                            this.delayInfosPerDevice.Add(snr, new DelayInfo(0, DateTime.MaxValue) );

                        DelayInfo di = this.delayInfosPerDevice[ snr ];
                        if (line.Contains("started"))
                        {
                            // Prints the line with 're' inserted after its first word, as OMSC
                            // restarts are printed.
                            int secondPartStartPos = line.IndexOf(' ') + 1;

                            if (secondPartStartPos > -1)
                                this.txtOut.AppendText("(NOTE: " + line.Substring(0, secondPartStartPos) + "re" + line.Substring(secondPartStartPos) + ")" +
                                                       Environment.NewLine);
                            else
                                this.txtOut.AppendText("(ERROR: Could not parse line: <" + line + ">)");
                        }

                        // Set for every rangelog line with a readable snr, started or not. The gap
                        // across it is therefore never measured, and the next event only records
                        // its time.
                        di.PreviousEntry = DateTime.MaxValue;
                    }
                }
            }
        }

        private void SaveMinDelay()
        {
            BinaryWriter bw = null;
            
            try
            {
                // store the minimum delay
                bw = new BinaryWriter(new FileStream( Path.Combine(AlroVo.Support.SystemCenterInMyDocuments,"analyzer"), FileMode.OpenOrCreate));
                // BinaryWriter writes a decimal as 16 bytes, so with OpenOrCreate the whole
                // earlier stored value is overwritten.
                bw.Write(this.nudMinimumDelay.Value);
            }
            catch (Exception ex)
            {
                ZalmetroLog.WriteLine(ex.ToString());
            }
            finally
            {
                if (bw != null)
                    bw.Close();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Without a range log file both buttons are disabled, and the form only shows the
            // error.
            if (!File.Exists(AlroVo.Support.RangelogFile))
            {
                this.OutError( "NO" + Environment.NewLine + "RANGELOG" + Environment.NewLine + "FOUND" );
                this.btnAnalyze.Enabled = false;
                this.btnSave.Enabled = false;
            }
        }

        private void btnAnalyze_Click(object sender, EventArgs e)
		{
            this.Cursor = Cursors.WaitCursor;

            StreamReader sr = null;
            try
            {
                this.OutHeader();
                // Both pieces of shared state are reset so each click analyzes the whole file from
                // the start.
                this.firstOMSCStart = true;
                this.delayInfosPerDevice.Clear();

                // FileShare.ReadWrite lets the log be read while another process still has it open
                // for writing.
                sr = new StreamReader(new FileStream(AlroVo.Support.RangelogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine().Trim();

                    if (!String.IsNullOrEmpty(line))
                    {
                        // OMSC is matched case-insensitively before 'rangelog', and every other
                        // non-empty line is treated as an event.
                        if (line.ToUpper().StartsWith("OMSC"))
                            this.OutOMSCStart(line);
                        else if (line.ToLower().StartsWith("rangelog"))
                            this.OutRangeLogEvent(line);
                        else
                            this.OutRangelog(line);
                    }
                }

                this.OutListOfMaxDelays();
                this.OutFooter();

                // Saving is enabled only after an analysis that did not throw.
                this.btnSave.Enabled = true;
            }
            catch (Exception ex)
            {
                ZalmetroLog.WriteLine(ex.ToString());
                this.OutError(ex.Message);
            }
            finally
            {
                this.Cursor = Cursors.Default;
                if (sr != null)
                    sr.Close();

                // Runs in finally, so the minimum delay is stored even when the analysis fails.
                this.SaveMinDelay();
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            StreamWriter sw = null;
            
            try
            {
                // open writing stream
                sw = new StreamWriter( Path.Combine(AlroVo.Support.SystemCenterInMyDocuments,"rangelog.out") );

                // write analyze results
                sw.Write(this.txtOut.Text);

                // do not allow this button to be clicked again, because it has allready been clicked
                this.btnSave.Enabled = false;
            }
            catch (Exception ex)
            {
                ZalmetroLog.WriteLine(ex.ToString());
                
                // A failed save leaves the button enabled so the user can retry.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (sw != null)
                    sw.Close();
            }
        }
    }
}
