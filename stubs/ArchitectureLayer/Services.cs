// Stand-in for the SYSATIX ArchitectureLayer services: a synchronous service returns DoExecute's result;
// an asynchronous one runs BeforeRun, then OnRun on a worker thread, then returns AfterRun's result.
using System.Threading.Tasks;

namespace ArchitectureLayer.Services
{
	public interface IServiceOwner
	{
	}

	public abstract class Service
	{
		protected Service(string myServiceId, IServiceOwner myOwner)
		{
			ServiceId = myServiceId;
		}

		public string ServiceId { get; }

		public abstract object[] Execute(params object[] arguments);
	}

	public abstract class SynchronousService : Service
	{
		protected SynchronousService(string myServiceId, IServiceOwner myOwner)
			: base(myServiceId, myOwner)
		{
		}

		public override object[] Execute(params object[] arguments)
		{
			return DoExecute(arguments);
		}

		protected abstract object[] DoExecute(params object[] arguments);
	}

	public abstract class AsynchronousService : Service
	{
		protected AsynchronousService(string myServiceId, IServiceOwner myOwner)
			: base(myServiceId, myOwner)
		{
		}

		public override object[] Execute(params object[] arguments)
		{
			bool mustRun = BeforeRun(arguments);
			if (mustRun)
			{
				Task.Run(() => OnRun(arguments)).GetAwaiter().GetResult();
			}
			return AfterRun(!mustRun, arguments);
		}

		public abstract bool BeforeRun(params object[] arguments);

		protected abstract void OnRun(params object[] arguments);

		public abstract object[] AfterRun(bool interupted, params object[] arguments);
	}
}
