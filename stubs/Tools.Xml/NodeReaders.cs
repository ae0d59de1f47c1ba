// Stand-in for the Tools.Xml node readers: a CustomNodeReader reads its element's attributes,
// hands each child element to the registered reader provider of that node name, and returns EndRead's result.
using System.Collections.Generic;
using System.Xml;

namespace Tools.Xml
{
	public interface IReaderProvider
	{
		string NodeName { get; set; }

		bool MustCheckNodeName { get; set; }

		CustomNodeReader GetReader();

		void ReleaseReader();
	}

	public abstract class CustomNodeReader
	{
		private readonly List<IReaderProvider> childReaderProviders = new List<IReaderProvider>();

		private XmlReader xmlReader;

		protected CustomNodeReader(string myNodeName)
		{
		}

		protected bool HasChilds { get; set; }

		protected void RegisterChildReader(IReaderProvider readerProvider)
		{
			childReaderProviders.Add(readerProvider);
		}

		protected string GetAttributeValue(string attributeName)
		{
			return xmlReader.GetAttribute(attributeName);
		}

		protected virtual void StartRead()
		{
		}

		protected virtual void ReadRoot()
		{
		}

		protected virtual void ChildEndRead(IReaderProvider readerProvider, object childEndReadData)
		{
		}

		protected virtual object EndRead()
		{
			return null;
		}

		/// <summary>
		/// Reads the element the reader stands on, and leaves the reader after its end.
		/// </summary>
		public object Read(XmlReader myXmlReader)
		{
			xmlReader = myXmlReader;
			StartRead();
			ReadRoot();
			if (HasChilds && !xmlReader.IsEmptyElement)
			{
				xmlReader.Read();
				while (xmlReader.NodeType != XmlNodeType.EndElement)
				{
					IReaderProvider readerProvider = null;
					if (xmlReader.NodeType == XmlNodeType.Element)
					{
						readerProvider = childReaderProviders.Find(provider => !provider.MustCheckNodeName || provider.NodeName == xmlReader.LocalName);
					}
					if (readerProvider == null)
					{
						xmlReader.Skip();
					}
					else
					{
						ChildEndRead(readerProvider, readerProvider.GetReader().Read(xmlReader));
						readerProvider.ReleaseReader();
					}
				}
			}
			xmlReader.Skip();
			return EndRead();
		}
	}

	public abstract class CustomNodeContextualReader<T> : CustomNodeReader
	{
		protected CustomNodeContextualReader(string myNodeName, T myContext)
			: base(myNodeName)
		{
			Context = myContext;
		}

		protected T Context { get; }
	}

	public class StaticReaderProvider : IReaderProvider
	{
		private readonly CustomNodeReader reader;

		public StaticReaderProvider(CustomNodeReader myReader)
		{
			reader = myReader;
		}

		public string NodeName { get; set; }

		public bool MustCheckNodeName { get; set; }

		public CustomNodeReader GetReader()
		{
			return reader;
		}

		public void ReleaseReader()
		{
		}
	}

	public abstract class ContextualReaderProviderBase<T> : IReaderProvider
	{
		protected ContextualReaderProviderBase(T myContext)
		{
			ReaderContext = myContext;
		}

		protected T ReaderContext { get; }

		public string NodeName { get; set; }

		public bool MustCheckNodeName { get; set; }

		public abstract CustomNodeReader GetReader();

		public abstract void ReleaseReader();
	}
}
