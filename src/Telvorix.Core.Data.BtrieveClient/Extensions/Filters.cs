/*
 * Holds two independently settable strings, Left and Right, with no validation.
 */
namespace Telvorix.Core.Data.BtrieveClient.Extensions
{
	public class Filters
	{
		#region PublicProps

		public string Right { get; set; }

		public string Left { get; set; }

		#endregion
	}
}
