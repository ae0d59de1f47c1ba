// Stand-in for the SYSATIX ArchitectureLayer bricks and ports: a Brick is loaded, handed its context
// and initialized by the host, which finds its [ProvidedService] services by their service id.
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace ArchitectureLayer.Architecture
{
	public interface IArchitectureElement
	{
	}

	public interface IFunctionalPort
	{
	}

	public abstract class FunctionalPort : IFunctionalPort
	{
		protected FunctionalPort(IArchitectureElement myOwner)
		{
		}

		protected abstract void DoRelease();
	}

	public class FunctionalModuleConfiguration
	{
	}

	public abstract class Brick : IArchitectureElement, IServiceOwner
	{
		protected IKernel kernel;

		protected string id;

		public IKernel Kernel
		{
			get
			{
				return kernel;
			}
		}

		#region Host side

		public void Load(IKernel myKernel, string myId, XmlDocument myConfiguration)
		{
			kernel = myKernel;
			id = myId;
			Loading(myConfiguration);
		}

		public void LoadContext(XmlElement myContext)
		{
			OnLoadContext(myContext);
		}

		public void Initialize()
		{
			Initializing();
		}

		public Service GetService(string serviceId)
		{
			foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (field.IsDefined(typeof(ProvidedServiceAttribute)) && field.GetValue(this) is Service service && service.ServiceId == serviceId)
				{
					return service;
				}
			}
			return null;
		}

		#endregion

		protected abstract void Loading(XmlDocument architectureElementConfiguration);

		protected abstract void OnLoadContext(XmlElement elementContext);

		protected abstract void Initializing();

		protected abstract void LoadingData(XmlElement dataElement);

		protected abstract void Releasing();

		protected abstract void Saving(XmlElement savedDataElement);

		protected abstract void PortReleasing(string consumedPortId, IFunctionalPort releasingFunctionalPort);

		protected abstract void PortInitialized(string consumedPortId, IFunctionalPort initializedFunctionalPort);

		protected abstract void DomainInformationsListChanged(string domainId, List<string> addedInformations, List<string> removedInformations);

		protected abstract void RemoteDomainAdded(string addedRemoteDomainId, List<string> addedRemoteDomainInformationsList);

		protected abstract void RemoteDomainRemoved(string removedRemoteDomainId);

		public abstract void BeforeRelease();

		public abstract void Start();

		public abstract void Stop();
	}
}
