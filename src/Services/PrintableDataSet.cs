/*
 * Builds a hierarchy of printable data sets. Each set can own a Default and a Registered root
 * group and exposes the higher-ranked non-null one as its current root. Child sets are linked by
 * inserting their current root group into this set's current root group, after the groups that
 * root already had and in the order of the child sets, so the element trees mirror the set
 * hierarchy. Changing a root unlinks from the old root and from the parent, then relinks into the
 * new one. Print output and clearing walk the set hierarchy recursively through each set's
 * DataToPrintManager.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SYSATIX.PrintManager.Services
{
    public class PrintableDataSet
    {
        #region Constants

        /// <summary>
        /// Subtracted from a count to get the last index.
        /// </summary>
        private const int
            _ListIndexUnitValue=1;
        
        private const int 
            _DatasToPrintBufferDefaultLength=2048;
            
        #endregion

        #region Local Types

        /// <summary>
        /// Pairs a root group with the number of children it had when assigned, so that linked
        /// child roots are inserted after those original children.
        /// </summary>
        private struct RootPrintableDataElementData
        {
            private PrintableDataElement rootElement;
            
            private int customChildsCount;

            #region Properties

            public PrintableDataElement RootElement
            {
                get
                {
                    return rootElement;
                }

                set
                {
                    rootElement=value;
                    
                    if(rootElement!=null)
                    {
                        // Captured once at assignment; children added to the root afterwards are
                        // not counted here.
                        customChildsCount=rootElement.Childs.Count;
                    }
                    else
                    {
                        customChildsCount=0;
                    }
                }
            }

            public int CustomChildsCount
            {
                get
                {
                    return customChildsCount;
                }
            }

            #endregion
        }

        /// <summary>
        /// The order is the rank: a higher value wins as current root, and Count sizes the root
        /// array, here 2.
        /// </summary>
        private enum RootPrintableDataElementType
        {
            Default=0,
            Registered,
            
            Count
        }

        /// <summary>
        /// Per-child record, kept at the same index as its child in childs, that tells whether that
        /// child's root is currently inserted in this set's root.
        /// </summary>
        private class ChildData
        {
            private readonly PrintableDataSet child;

            private bool printableDatasLinked;

            #region Constructor

            public ChildData(PrintableDataSet myChild)
            {
                child=myChild;
            }
            #endregion

            #region Properties

            public PrintableDataSet Child
            {
                get
                {
                    return child;
                }
            }

            public bool PrintableDatasLinked
            {
                get
                {
                    return printableDatasLinked;
                }

                set
                {
                    printableDatasLinked=value;
                }
            }
            #endregion
        }

        /// <summary>
        /// One shared instance serves as the FindIndex predicate; Child is set just before each
        /// search.
        /// </summary>
        private class ChildMatcher
        {
            private PrintableDataSet child;

            #region Properties

            public PrintableDataSet Child
            {
                get
                {
                    return child;
                }

                set
                {
                    child=value;
                }
            }
            #endregion
            
            #region Functions

            public bool ChildDataMatches(ChildData childData)
            {
                bool childMatches=false;

                if(childData.Child==child)
                {
                    childMatches=true;
                }
                return childMatches;
            }
            #endregion
        }

        #endregion

        #region Constants

        private const string
            _FunctionNamePrintableDataSet="PrintableDataSet",
            _FunctionNameMyDataToPrintManager="MyDataToPrintManager",
            _FunctionNameSetRootPrintableDataElement="SetRootPrintableDataElement",
            _FunctionNameAddChild="AddChild",
            _FunctionNameRemoveChild="RemoveChild",
            _FunctionNameLinkPrintableDataElementsFromChild="LinkPrintableDataElementsFromChild",
            _FunctionNameUnlinkPrintableDataElementsFromChild="UnlinkPrintableDataElementsFromChild",
            
            _ParameterNameMyId="myId",
            _ParameterNameNewRootType="newRootType",
            _ParameterNameValue="value",
            _ParameterNameChild="child",
            
            _ErrorMsgNullParameter="{0}-{1} : null is not allowed for parameter : \"{2}\".",
            _ErrorMsgNullOrEmptyParameter="{0}-{1} : null or empty value is not allowed for parameter : \"{2}\".",
            _ErrorMsgChildAlreadyRegistered="{0}-{1} : this child is already registered : \"{2}\".",
            _ErrorMsgChildDoesNotExists="{0}-{1} : this child doesn't exists : \"{2}\".";

        private const string
            _ErrorMsgNoRootPrintableDataForSet="{0}-{1} : this printable datas set has no root printable data : \"{2}\".",
            _ErrorMsgPrintableDataAlreadyLinkedForSet="{0}-{1} : this printable datas for this set are already linked : \"{2}\".",
            _ErrorMsgPrintableDataAlreadyUnlinkedForSet="{0}-{1} : this printable datas for this set are already unlinked : \"{2}\".",
            _ErrorMsgParameterHasAnInvalidValue="{0}-{1} : this parameter has an invalid value : \"{2}\" = \"{3}\".";

        #endregion

        #region Variables

        private bool isEnabled;
        private bool inHierarchy;
        private bool isRegistered;
        private bool isLinkedToParent;
        
        private PrintableDataSet parent;
        
        /// <summary>
        /// Rank of the root currently in use; stays Default while no root is set.
        /// </summary>
        private RootPrintableDataElementType currentRootPrintableDataElementType=RootPrintableDataElementType.Default;
        
        private readonly string id=string.Empty;
        private readonly List<PrintableDataSet> childs=new List<PrintableDataSet>();
        private readonly List<ChildData> childsDatas=new List<ChildData>();
        /// <summary>
        /// Indexed by RootPrintableDataElementType; writing RootElement through the array index
        /// updates the stored struct, whereas reading it into a local makes a copy.
        /// </summary>
        private readonly RootPrintableDataElementData[] rootPrintableDataElementDatas=new RootPrintableDataElementData[(int)RootPrintableDataElementType.Count];
        private readonly ChildMatcher childMatcher=new ChildMatcher();
        
        private DataToPrintManager dataToPrintManager;
        
        #endregion

        #region Constructor
        public PrintableDataSet(string myId)
        {
            id=myId;
        }
        #endregion

        #region Properties

        public string Id
        {
            get
            {
                return id;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            set
            {
                isEnabled=value;
            }
        }

        public DataToPrintManager MyDataToPrintManager
        {
            get
            {
                return dataToPrintManager;
            }
            set
            {
                dataToPrintManager=value;
            }
        }

        public PrintableDataSet Parent
        {
            get
            {
                return parent;
            }

            set
            {
                parent=value;
                // A set that has a current root is taken as linked to its new parent; when set
                // from AddChild, the actual insertion into the parent's root follows right after.
                isLinkedToParent=RootPrintableDataElement!=null;
            }
        }

        public IList<PrintableDataSet> Childs
        {
            get
            {
                return childs.AsReadOnly();
            }
        }

        public bool InHierarchy
        {
            get
            {
                return inHierarchy;
            }

            set
            {
                inHierarchy=value;
            }
        }

        public bool IsRegistered
        {
            get
            {
                return isRegistered;
            }
        }

        private  PrintableDataElement GetRootPrintableDataElement(RootPrintableDataElementType rootType)
        {
            return rootPrintableDataElementDatas[(int)rootType].RootElement;
        }

        private void SetRootPrintableDataElement(RootPrintableDataElementType newRootType, PrintableDataElement newRootElement)
        {
             // Ranks in action: with a Default root D active, assigning a Registered root R
             // unlinks the children from D, makes R current and relinks them into R; with R
             // active, assigning a new Default root only stores it.
             PrintableDataElement oldRootElement=rootPrintableDataElementDatas[(int)currentRootPrintableDataElementType].RootElement;
             PrintableDataElement newRootTypeElement=rootPrintableDataElementDatas[(int)newRootType].RootElement;
             
             // Assigning the element already stored for that rank does nothing.
             if(newRootElement!=newRootTypeElement)
             {
                bool
                    typesAreTheSame=currentRootPrintableDataElementType==newRootType,    
                    newRootTypeIsMoreImportant=newRootElement!=null && (oldRootElement==null || newRootType>currentRootPrintableDataElementType),                          
                    linkModificationNeeded=typesAreTheSame || newRootTypeIsMoreImportant;

                if(linkModificationNeeded)
                {
                    // 1st, unlink its printableDatas from the parent/past printable data
                    if(oldRootElement!=null)
                    {
                        // Only a set that actually registered its root with the parent unlinks
                        // from it.
                        if(parent!=null && isLinkedToParent)
                        {
                            parent.UnlinkPrintableDataElementsFromChild(this);
                            isLinkedToParent=false;
                        }

                        int nbChilds=childsDatas.Count;

                        // Each child's root is pulled out of the old root and its ChildData flag
                        // returns to false, so the relink below puts it back.
                        for(int child=0; child<nbChilds; ++child)
                        {
                            UnlinkPrintableDataElementsFromChild(child);
                        }
                    }
                }

                rootPrintableDataElementDatas[(int)newRootType].RootElement=newRootElement;

                if(linkModificationNeeded)
                {
                    // Rescan downward from the changed rank; for example, clearing the active
                    // Registered root while a Default root is present falls back to Default and
                    // relinks everything there.
                    currentRootPrintableDataElementType=RootPrintableDataElementType.Default;
                    // Get the topmost root printable data element if any is defined
                    for(int rootType=(int)newRootType; rootType>=0 ;--rootType)
                    {
                        if(rootPrintableDataElementDatas[rootType].RootElement!=null)
                        {
                            currentRootPrintableDataElementType=(RootPrintableDataElementType)rootType;
                            break;
                        }
                    }

                    oldRootElement=rootPrintableDataElementDatas[(int)currentRootPrintableDataElementType].RootElement;

                    // 2nd, link the global new printableDatas with the new root datas
                    if(oldRootElement!=null)
                    {
                        int nbChilds=childsDatas.Count;

                        for(int child=0; child<nbChilds; ++child)
                        {
                            LinkPrintableDataElementsFromChild(child);
                        }
                        
                        // Reinsert this set's new root into the parent's root so the parent's tree
                        // follows the change.
                        if(parent!=null && !isLinkedToParent)
                        {
                            parent.LinkPrintableDataElementsFromChild(this);
                            isLinkedToParent=true;
                        }
                    }
                }            
            }
        }

        public PrintableDataGroup DefaultRootPrintableDataGroup
        {
            get
            {
                // Roots are only assigned through these PrintableDataGroup-typed setters, so the
                // cast holds.
                return (PrintableDataGroup)GetRootPrintableDataElement(RootPrintableDataElementType.Default);
            }
            set
            {
                SetRootPrintableDataElement(RootPrintableDataElementType.Default, value);
            }
        }

        public PrintableDataGroup RegisteredRootPrintableDataGroup
        {
            get
            {
                return (PrintableDataGroup)GetRootPrintableDataElement(RootPrintableDataElementType.Registered);
            }
            set
            {
                SetRootPrintableDataElement(RootPrintableDataElementType.Registered, value);
                
                // isRegistered follows the Registered slot, not the current root: it is true while
                // that slot is non-null.
                if(value==null)
                {
                    isRegistered=false;
                }
                else
                {
                    isRegistered=true;
                }
            }
        }

        public PrintableDataGroup RootPrintableDataElement
        {
            get
            {
                return  (PrintableDataGroup)GetRootPrintableDataElement(currentRootPrintableDataElementType);
            }
        }
        
        private void LinkPrintableDataElementsFromChild(int childIndex)
        {
            // A struct copy that is only read here.
            RootPrintableDataElementData rootData=rootPrintableDataElementDatas[(int)currentRootPrintableDataElementType];
            
            if(rootData.RootElement!=null)
            {
                ChildData childData=childsDatas[childIndex];
                if(!childData.PrintableDatasLinked)
                {
                    PrintableDataElement childRootPrintableDataElement=childData.Child.RootPrintableDataElement;
                    // A child set without a root stays unlinked; it is picked up later when its
                    // own root is set, because it then calls LinkPrintableDataElementsFromChild on
                    // this set.
                    if(childRootPrintableDataElement!=null)
                    {
                        int nbChildsFromThisSet=rootData.CustomChildsCount;

                        // The last child set goes to the very end of the root's children.
                        if(childIndex==childs.Count-_ListIndexUnitValue)
                        {         
                            nbChildsFromThisSet=rootData.RootElement.Childs.Count;
                        }
                        else
                        {           
                            // Otherwise the position is the original children first, then one slot
                            // per earlier child that is linked; with 2 original children and child
                            // sets A, B, C where A and C are linked, linking B inserts at 2 + 1 =
                            // 3, between A's root at 2 and C's root.
                            for(int child=0; child<childIndex; ++child)
                            {
                                if(childsDatas[child].PrintableDatasLinked)
                                {
                                    ++nbChildsFromThisSet;
                                }
                            }
                        }

                        // InsertChild also reports the inserted root's selection, so a selected
                        // child root selects this root.
                        rootData.RootElement.InsertChild(childRootPrintableDataElement, nbChildsFromThisSet);

                        childData.PrintableDatasLinked=true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Overload used by a child set when its own root changes; it looks up the child's index
        /// first.
        /// </summary>
        private void LinkPrintableDataElementsFromChild(PrintableDataSet child)
        {
            childMatcher.Child=child;
            
            // An index of -1 means the set is not a child, so nothing is linked.
            int childIndex=childsDatas.FindIndex(childMatcher.ChildDataMatches);

            if(childIndex>=0)
            {
                LinkPrintableDataElementsFromChild(childIndex);
            }
        }
        
        private void UnlinkPrintableDataElementsFromChild(int childIndex)
        {
            RootPrintableDataElementData rootData=rootPrintableDataElementDatas[(int)currentRootPrintableDataElementType];

            if(rootData.RootElement!=null)
            {
                ChildData childData=childsDatas[childIndex];
                if(childData.PrintableDatasLinked)
                {
                    // Reads the child's current root, so a child must be unlinked before it
                    // changes its root, or a different element would be looked up.
                    PrintableDataElement childRootPrintableDataElement=childData.Child.RootPrintableDataElement;

                    rootData.RootElement.RemoveChild(childRootPrintableDataElement);

                    childData.PrintableDatasLinked=false;
                }
            }
        }

        /// <summary>
        /// Same lookup for unlinking; a set that is not a child is ignored.
        /// </summary>
        private void UnlinkPrintableDataElementsFromChild(PrintableDataSet child)
        {
            childMatcher.Child=child;
            
            int childIndex=childsDatas.FindIndex(childMatcher.ChildDataMatches);

            if(childIndex>=0)
            {
                UnlinkPrintableDataElementsFromChild(childIndex);
            }
        }
        
        public bool HasPrintableDatas
        {
            get
            {
                // By default 'true' if user has at least one registered printable, or at least one chid that has a printable
                bool hasPrintableDatas=true;

                // A Registered current root counts as printable by itself; otherwise the answer
                // comes recursively from the child sets, so a leaf set with only a Default root
                // reports false.
                if(currentRootPrintableDataElementType!=RootPrintableDataElementType.Registered)
                {
                    hasPrintableDatas=false;
                    int nbChilds=childs.Count;

                    for(int child=0; child<nbChilds; ++child)
                    {
                        if(childs[child].HasPrintableDatas)
                        {
                            hasPrintableDatas=true;
                            break;
                        }
                    }
                }
                return hasPrintableDatas;
            }
        }
        #endregion

        #region Functions
        public void AddChild(PrintableDataSet child)
        {
            // Adding a set that is already a child does nothing.
            if(!childs.Contains(child))
            {
                // The count before adding is the index the new child takes in both parallel lists.
                int childCount=childs.Count;
                childs.Add(child);
                childsDatas.Add(new ChildData(child));
                // Parent is set before linking so that the child's isLinkedToParent reflects
                // whether it had a root.
                child.Parent=this;
                LinkPrintableDataElementsFromChild(childCount);
            }
        }

        public void RemoveChild(PrintableDataSet child)
        {
            int childIndex=childs.IndexOf(child);

            if(childIndex>=0)
            {
                // Unlink first, while childsDatas still holds the record at this index.
                UnlinkPrintableDataElementsFromChild(childIndex);

                child.Parent=null;
                childs.Remove(child);
                childsDatas.RemoveAt(childIndex);
            }
        }

        public void RemoveChilds()
        {
            // Backwards, so each removal leaves the indices still to visit unchanged.
            for(int child=childs.Count-_ListIndexUnitValue; child>=0; --child)
            {
                RemoveChild(childs[child]);
            }
        }

        /// <summary>
        /// Output is this set's own selected items first, then each child set's output in child
        /// order, recursively.
        /// </summary>
        public string GetDataToPrint()
        {
            // 2048 is only the initial capacity; the builder grows as needed.
            StringBuilder datasToPrintBuffer=new StringBuilder(_DatasToPrintBufferDefaultLength);
            GetDataToPrint(datasToPrintBuffer);
            return datasToPrintBuffer.ToString();
        }
        
        private void GetDataToPrint(StringBuilder datasToPrintBuffer)
        {
            // A set without a manager contributes nothing itself but still collects its children.
            if(dataToPrintManager!=null)
            {
                datasToPrintBuffer.Append(dataToPrintManager.GetDatasToPrint());
            }

            // childsDatas and childs have the same length, so either count serves.
            int nbChildsSet=childsDatas.Count;
            for(int childSet=0; childSet<nbChildsSet;++childSet)
            {
                datasToPrintBuffer.Append(childs[childSet].GetDataToPrint());
            }
        }

        /// <summary>
        /// Only the managers' id lists are emptied; the elements' IsSelected flags are left as they
        /// are.
        /// </summary>
        public void ClearDataToPrintList()
        {
            if(dataToPrintManager!=null)
            {
                dataToPrintManager.ClearDataToPrintIdList();
            }

            int nbChildsSet=childsDatas.Count;
            for(int childSet=0; childSet<nbChildsSet;++childSet)
            {
                childs[childSet].ClearDataToPrintList();
            }
        }
        #endregion
    }
}
