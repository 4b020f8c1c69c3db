/*
 * Plain data holder for a PID, an IP and a Port.
 */
using System.Text.Json;

namespace ZoomOSCSidecar.ViewModels
{
	public class PRC
	{
		public int PID { get; set; }
		public string IP { get; set; }
		public string Port { get; set; }
		public PRC() { }
	}
}
