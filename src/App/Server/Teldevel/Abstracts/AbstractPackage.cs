/*
 * Base for a named data package whose revision can change and whose Save reports success for the
 * given JSON.
 */
namespace Welvalin.App.Server.Teldevel.Abstracts
{
	public abstract class AbstractPackage
	{
		public string Name { get; private set; }
		
		public string Revision { get; set; }

		protected AbstractPackage(string packageName, string packageRevision)
		{
			Name = packageName;
			Revision = packageRevision;
		}
		
		public abstract bool Save(JSONObject packageData);
	}
}
