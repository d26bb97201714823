/*
 * Maps an environment value to its service base address; Demo1 and Demo2 use a different domain
 * from the other environments.
 */
namespace ZalveRix.Obnolia2
{
	public static class Obnolia2Environment
	{
		public static string GetEnvironmentBaseUrl(EObnolia2Environment env)
		{			
			string url;
			
			switch(env)
			{
				case EObnolia2Environment.Production:
					url = "https://www.storeapp.example";
					break;
				case EObnolia2Environment.Demo:
					url = "https://demo.storeapp.example";
					break;
				case EObnolia2Environment.Demo1:
					url = "https://service-demo1.vendor.example";
					break;
				case EObnolia2Environment.Demo2:
					url = "https://service-demo2.vendor.example";
					break;
				case EObnolia2Environment.Pilot:
					url = "https://pilot.storeapp.example";
					break;
				// Unlisted values, such as an integer cast to the enum, fall back to the Pilot
				// address.
				default:
					url = "https://pilot.storeapp.example";
					break;
			}
			return url;
		}					
	}
}
