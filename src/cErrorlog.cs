using System;
using System.IO;

namespace ZENVOBEX
{
	namespace Logs
	{
		/// <summary>
		/// Handles all errorhandling, singleton
		/// </summary>
		class cErrorlog
		{
			/// <summary>
			/// Static instance pointer
			/// </summary>
			static cErrorlog g_pInstance;

			/// <summary>
			/// Writes go through this writer; only Exception() and the constructor flush it, and Dispose closes it.
			/// </summary>
			private StreamWriter c_pStreamWriter;
			private int		c_iIndent;

			private string	c_pName;
			private string	c_pFile;

			private int		c_iWarningcount;
			private int		c_iErrorcount;

			private DateTime[]	c_vTime;

			private void ErrorToOutput(Exception e)//Outputs a specific exception to the file
			{
				//Test for file not found exception, it has more info than default exception type
				if(e is FileNotFoundException)
				{
					c_pStreamWriter.Write("System::IO::FileNotFoundException: ");
					c_pStreamWriter.WriteLine(e.Message);

					c_pStreamWriter.Write("File: ");
					c_pStreamWriter.WriteLine(((FileNotFoundException) e).FileName);
				}
				else
				{
					c_pStreamWriter.Write("Default Exception: ");
					c_pStreamWriter.WriteLine(e.Message);
				}
			}

			/// <summary>
			/// Singleton member, returns the instance.
			/// </summary>
			public static cErrorlog Instance
			{
				get
				{
					if(g_pInstance != null)
						return g_pInstance;
					// CreateInstance must be called first; there is no lazy creation here.
					throw new Exception("Errorlog called without having been initiated!");
				}
			}
			
			/// <summary>
			/// Singleton member, create instance on first call.
			/// </summary>
			public static cErrorlog CreateInstance(string pFile, string pProgram)
			{
				// A second call returns the existing log and ignores the new file and program
				// names.
				if(g_pInstance != null)
					return g_pInstance;
				g_pInstance = new cErrorlog(pFile, pProgram);
				return g_pInstance;
			}

            /// <summary>
            /// Starts a new group, increases indent and outputs title.
            /// </summary>
			public void StartGroup(string pGroupName)
			{
				Message(pGroupName);
				c_iIndent ++;
			}

            /// <summary>
            /// Ends the last starter, decreases indent.
            /// </summary>
			public void EndGroup()
			{
				// There is no lower limit. With more EndGroup than StartGroup calls the indent
				// goes negative, and Message then writes no indent until the calls balance again.
				c_iIndent --;
			}

			/// <summary>
			/// Outputs an exception to the file, with all inner exceptions first
			/// </summary>
			public void Exception(string pMessage, Exception e)
			{
				Exception exception = e;
				c_pStreamWriter.Write("------- ERROR: \"");
				c_pStreamWriter.Write(pMessage);
				c_pStreamWriter.WriteLine("\":");
				c_pStreamWriter.WriteLine();

				//Output the exceptions
				ErrorToOutput(e);
				// Inner exceptions are written outermost first. After the loop, exception is the
				// innermost one, so only its stack trace is written below.
				while(exception.InnerException != null)
				{
					exception = exception.InnerException;
					ErrorToOutput(exception);
				}

				//Output the stack trace
				c_pStreamWriter.WriteLine(exception.StackTrace);
				c_pStreamWriter.WriteLine();

				// Flushed at once so the error is on disk even if the program ends without closing
				// the writer.
				c_pStreamWriter.Flush();
				//Add one error
				c_iErrorcount ++;
			}

            /// <summary>
            /// Outputs a message to the file
            /// </summary>
			public void Message(string pMessage)
			{
				//Output one "-" then one indent for each level
				c_pStreamWriter.Write("- ");
				// Two spaces per level, e.g. indent 2 gives "-     text".
				for(int n = 0; n < c_iIndent; n++)
					c_pStreamWriter.Write("  ");

				c_pStreamWriter.WriteLine(pMessage);
			}

            /// <summary>
            /// Starts a timed message, the number of the timer is returned,
            /// the user can end the message later to stop the timer.
            /// </summary>
			public int StartTimedMessage(string pMessage)
			{
				// A slot is free while it holds the default DateTime. If all 20 slots are busy,
				// iTimer ends at 20 and the assignment below throws IndexOutOfRangeException after
				// the message line is already written.
				int iTimer;

                //Find an unused timer and set it
				for(iTimer = 0; iTimer < 20; iTimer++)
					if(c_vTime[iTimer] == new DateTime())
						break;

                //Output one "-" then one indent for each level
				c_pStreamWriter.Write("- ");
				for(int n = 0; n < c_iIndent; n++)
					c_pStreamWriter.Write("  ");

				c_pStreamWriter.Write(pMessage);
				c_pStreamWriter.WriteLine(" - timing started.");
				c_vTime[iTimer] = DateTime.Now;
				return iTimer;
			}

            /// <summary>
            /// Outputs a timemessage
            /// </summary>
			public void TimedMessage(int iNumber, String pMessage)
			{
                //Output one "-" then one indent for each level
				c_pStreamWriter.Write("- ");
				for(int n = 0; n < c_iIndent; n++)
					c_pStreamWriter.Write("  ");

				c_pStreamWriter.Write(pMessage);
				c_pStreamWriter.Write(" - timer: ");
				// The timer keeps running, so this can be called several times before
				// EndTimedMessage.
				TimeSpan time = DateTime.Now - c_vTime[iNumber];
				c_pStreamWriter.Write(time.ToString());
				c_pStreamWriter.WriteLine(".");
			}
			
            /// <summary>
            /// Ends a timed message, logs a message and frees the timer.
            /// </summary>
			public void EndTimedMessage(int iNumber, string pMessage)
			{
				// The final elapsed time is logged before the slot is reset.
				TimedMessage(iNumber, pMessage);
				//Free the timer
				c_vTime[iNumber] = new DateTime();
			}

            /// <summary>
            /// Outputs an empty line.
            /// </summary>
			public void Space()
			{
				c_pStreamWriter.WriteLine();
			}

			public void Dispose()
			{
				c_pStreamWriter.Close();
				GC.SuppressFinalize(this);
			}

			/// <summary>
            /// Singleton member, constructor for the singleton pattern.
			/// </summary>
			/// <param name="pFile">The file to output the log to.</param>
			/// <param name="pProgram">Project name, is outputted to to file.</param>
			private cErrorlog(string pFile, string pProgram)
			{
				c_pName	= (string) pProgram.Clone();
				c_pFile	= (string) pFile.Clone();
				c_iWarningcount = 0;
				c_iErrorcount = 0;

				//Create the stream object
				try
				{
					// FileMode.Create truncates an existing log file of the same name.
					c_pStreamWriter	= new StreamWriter(new FileStream(c_pFile, FileMode.Create));
				}
				catch(Exception e)//Error has occurred, probaly missing file
				{
					// Only the message of the original exception is kept, not its type or stack
					// trace.
					throw new Exception("Errorlog could could not be created: " + e.Message);
				}

				//Output log header
				c_pStreamWriter.WriteLine("File: "+c_pFile);
				c_pStreamWriter.WriteLine();
				c_pStreamWriter.WriteLine("Errorlog for "+pProgram+", created at "+DateTime.Now);
				c_pStreamWriter.WriteLine("-Errorlog created-");
				c_pStreamWriter.WriteLine();
				c_pStreamWriter.WriteLine();
				c_pStreamWriter.Flush();

				c_iIndent = 0;

				// 20 slots, matching the search limit in StartTimedMessage.
				c_vTime = new DateTime[20];

                g_pInstance = this;
			}
		}
	}
}
