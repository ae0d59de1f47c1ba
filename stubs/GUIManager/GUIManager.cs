// Stand-in for the SYSATIX GUIManager port: it shows nothing; it keeps the views it was given
// and each functional property by screen, so that a caller can read them back.
using System.Collections.Generic;

using ArchitectureLayer.Architecture;

namespace GUIManager.Architecture
{
	public interface IGUIManagerPort : IFunctionalPort
	{
		void LoadGraphicalViews(OwnerUI ownerUI, string views);

		void SetFunctionalProperty(OwnerUI ownerUI, string screenId, string propertyName, object value);
	}

	public class OwnerUI
	{
		public OwnerUI(IArchitectureElement myElement, string myId)
		{
		}
	}

	public class GUIManagerStandIn : IGUIManagerPort
	{
		public List<string> Views { get; } = new List<string>();

		public Dictionary<string, Dictionary<string, object>> FunctionalProperties { get; } = new Dictionary<string, Dictionary<string, object>>();

		public void LoadGraphicalViews(OwnerUI ownerUI, string views)
		{
			Views.Add(views);
		}

		public void SetFunctionalProperty(OwnerUI ownerUI, string screenId, string propertyName, object value)
		{
			if (!FunctionalProperties.TryGetValue(screenId, out Dictionary<string, object> screenProperties))
			{
				screenProperties = new Dictionary<string, object>();
				FunctionalProperties.Add(screenId, screenProperties);
			}
			screenProperties[propertyName] = value;
		}
	}
}
