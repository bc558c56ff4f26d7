// Stand-in for the Ixritra desktop's part in starting a GX.NET plug-in: loads geocsaetc_gxnet.dll, creates the dialog with its (int) constructor and calls its [CGXAttribute] method on an STA thread.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GeoEngine.Core.GXNet;

namespace Ixritra.Host
{
	public static class Program
	{
		public static int Main(string[] Args)
		{
			if (Args.Length != 1)
			{
				Console.Error.WriteLine("usage: gxnethost <dialog class>, such as aetclevelingemdata, aetcsoilmetaldiscrim or dalnoriaClusterParams");
				return 2;
			}
			Assembly hAssembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "geocsaetc_gxnet.dll"));
			Type hType = hAssembly.GetTypes().FirstOrDefault(t => t.Name == Args[0] || t.FullName == Args[0]);
			MethodInfo hRun = hType == null ? null : hType.GetMethods().FirstOrDefault(m => m.IsDefined(typeof(CGXAttribute), false));
			if (hRun == null)
			{
				Console.Error.WriteLine("geocsaetc_gxnet.dll has no dialog " + Args[0] + " with a [CGXAttribute] method");
				return 2;
			}
			Exception hError = null;
			Thread hThread = new Thread(() =>
			{
				try
				{
					hRun.Invoke(Activator.CreateInstance(hType, 1), null);
				}
				catch (Exception e)
				{
					hError = e.InnerException ?? e;
				}
			});
			hThread.SetApartmentState(ApartmentState.STA);
			hThread.Start();
			hThread.Join();
			if (hError != null)
			{
				Console.Error.WriteLine(hError);
				return 1;
			}
			return 0;
		}
	}
}
