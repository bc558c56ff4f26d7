using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GeoEngine.Core.GXNet;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace geocsaetc_gxnet.Tests
{
	// A folder of the test's own, made the current folder, where the dialogs find their settings and databases.
	public sealed class Site : IDisposable
	{
		/// <summary>
		/// A new GUID gives each test a folder no other test shares.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "gxnet" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Field initializers run before the constructor body, so this is the folder from before
		/// the change.
		/// </summary>
		readonly string m_sOld = Environment.CurrentDirectory;

		public Site()
		{
			Directory.CreateDirectory(Folder);
			// The current folder is process-wide, which is why test parallelization is disabled
			// for the assembly.
			Environment.CurrentDirectory = Folder;
		}

		public string Write(string sName, string sText)
		{
			File.WriteAllText(Path.Combine(Folder, sName), sText);
			return Path.Combine(Folder, sName);
		}

		public void Settings(string sGroup, params string[] NameValues)
		{
			// NameValues holds name, value pairs. An odd count throws on the last name.
			for (int i = 0; i < NameValues.Length; i += 2)
				CSYS.SetString(sGroup, NameValues[i], NameValues[i + 1]);
		}

		// Starts the dialog as the host does: the (int) constructor, then its [CGXAttribute] Run() on an STA thread.
		// act runs once the dialog shows; each message box is answered with answer (or its only button) and its text returned.
		public List<string> Run(Type hType, Action<Form> act, DialogResult answer = DialogResult.OK)
		{
			List<string> Messages = new List<string>();
			Exception hError = null;
			Thread hThread = new Thread(() =>
			{
				try
				{
					// The 1 selects the (int) constructor.
					Form hForm = (Form)Activator.CreateInstance(hType, 1);
					// two timers: one answers the message boxes that show while the other acts
					System.Windows.Forms.Timer hAnswer = new System.Windows.Forms.Timer { Interval = 50 }, hAct = new System.Windows.Forms.Timer { Interval = 50 };
					HashSet<Form> Answered = new HashSet<Form>();
					hAnswer.Tick += (s, e) =>
					{
						// The list is copied because clicking a button closes a form while
						// OpenForms is enumerated. Answered keeps a box still visible on the next
						// tick from being answered twice.
						foreach (Form hOpen in Application.OpenForms.Cast<Form>().ToList())
							if (hOpen.GetType().Name == "MessageBoxForm" && hOpen.Visible && Answered.Add(hOpen))
							{
								// The text and buttons are read from the box's own fields by
								// reflection.
								Messages.Add((string)Field(hOpen, "msgbox_text"));
								// Unused button slots are null. A button matches when its text,
								// with "&" removed, equals the name of answer.
								Button[] Buttons = ((Button[])Field(hOpen, "buttons")).Where(b => b != null).ToArray();
								(Buttons.FirstOrDefault(b => b.Text.Replace("&", "") == answer.ToString()) ?? Buttons[0]).PerformClick();
							}
					};
					hAct.Tick += (s, e) =>
					{
						if (!hForm.Visible)
							return;
						// The timer stops before act, so act runs once even if it shows a message
						// box that keeps pumping ticks.
						hAct.Stop();
						try { act(hForm); }
						catch (Exception x) { hError = x; }
						// If act left the dialog open, it is closed here so the Run() call below
						// can return.
						if (!hForm.IsDisposed && hForm.Visible)
							hForm.Close();
					};
					// Both timers start before the dialog's Run() method is invoked.
					hAnswer.Start();
					hAct.Start();
					// Single throws unless exactly one method carries CGXAttribute.
					hType.GetMethods().Single(m => m.IsDefined(typeof(CGXAttribute), false)).Invoke(hForm, null);
					hAnswer.Stop();
					hAct.Stop();
				}
				catch (Exception x)
				{
					hError = x;
				}
			});
			// Windows Forms needs a single-threaded apartment.
			hThread.SetApartmentState(ApartmentState.STA);
			hThread.Start();
			// After two minutes the test fails, even though the dialog thread may still be
			// running.
			if (!hThread.Join(120000))
				throw new TimeoutException("The dialog did not close.");
			if (hError != null)
				throw new Exception("The dialog failed", hError);
			return Messages;
		}

		public static object Field(object o, string sName)
		{
			// GetField does not return a base class's private fields, so each base type is
			// searched in turn.
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(sName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (f != null)
					return f.GetValue(o);
			}
			throw new MissingFieldException(o.GetType().Name, sName);
		}

		public static T Get<T>(Form hForm, string sName) { return (T)Field(hForm, sName); }

		public static void Select(Form hForm, string sListBox, params string[] Items)
		{
			ListBox hList = Get<ListBox>(hForm, sListBox);
			// Only the given items end up selected. A name not in the list has index -1, which
			// SetSelected rejects.
			hList.ClearSelected();
			foreach (string s in Items)
				hList.SetSelected(hList.Items.IndexOf(s), true);
		}

		// A channel's values on a line of a database file, a row of array elements each.
		public static double[][] Values(string sDatabase, string sLine, string sChannel)
		{
			CDB hDB = CDB.Open(sDatabase, "SUPER", "");
			try
			{
				int iChan = hDB.FindSymb(sChannel, (int)DB_SYMB_TYPE.CHAN);
				int iWidth = hDB.iGetChanArraySize(iChan);
				CVA hVA = CVA.Create(1, 0, 1);
				hDB.GetChanVA(hDB.FindSymb(sLine, 1), iChan, hVA);
				return Enumerable.Range(0, hVA.iLen()).Select(p => Enumerable.Range(0, iWidth).Select(c => hVA.rGetReal(p, c)).ToArray()).ToArray();
			}
			finally
			{
				// The database is always closed, so the dialogs and later reads can open it.
				hDB.Dispose();
			}
		}

		public static double[] Column(string sDatabase, string sLine, string sChannel)
		{
			// This is the first element of each row, which is the whole value for a single
			// channel.
			return Values(sDatabase, sLine, sChannel).Select(r => r[0]).ToArray();
		}

		public void Dispose()
		{
			// The current folder is moved back first, since the folder being deleted must not be
			// current.
			Environment.CurrentDirectory = m_sOld;
			Directory.Delete(Folder, true);
		}
	}
}
