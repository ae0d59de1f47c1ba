/*
 * Base node of the print selection tree, used by groups and printable data items. Each node keeps
 * its children, its parent and which of its children are selected. Every selection change goes
 * through ElementSelectedStateChanged, which pushes a node's state down to all descendants and
 * pulls it up to its ancestors, so a node counts as selected while at least one child is. Each
 * actual state change stores the field, calls the ReactToSelectedStateChange hook for subclasses,
 * then raises selectedStateChangedEvent.
 */
using System.Collections.Generic;
using SYSATIX.PrintManager.Services;

namespace SYSATIX.PrintManager.Services
{
    public class PrintableDataElement
    {
        #region Local Types

        public delegate void SelectedStateChangedHandler(PrintableDataElement changedElement, bool isSelected);

        #endregion

        #region Constants

        protected const string
            _FunctionNamePrintableDataElement="PrintableDataElement",
            _FunctionNameAddChild="AddChild",
            _FunctionNameInsertChild="InsertChild",
            _FunctionNameReplaceChild="ReplaceChild",
            _FunctionNameRemoveChild="RemoveChild",
            _FunctionNameElementSelectedStateChanged="ElementSelectedStateChanged",

            _ParameterNameMyId="myId",
            _ParameterNameMyTitleId="myTitleId",
            _ParameterNameMyOwner="myOwner",
            _ParameterNameChild="child",
            _ParameterNameOldChild="oldChild",
            _ParameterNameNewChild="newChild",
            _ParameterNameIndex="index",

            _ErrorMsgNullParameter="{0}-{1} : null is not allowed for parameter : \"{2}\".",
            _ErrorMsgNullOrEmptyParameter="{0}-{1} : null or empty value is not allowed for parameter : \"{2}\".",
            _ErrorMsgChildAlreadyRegistered="{0}-{1} : this child is already registered : \"{2}\".",
            _ErrorMsgChildDoesNotExists="{0}-{1} : this child doesn't exists : \"{2}\".";
            
        protected const string
            _ErrorMsgCanBeCalledFromThisOrParentOrChild="{0}-{1} : this method can only be called from the object itself or its parent or its childs.",
            _ErrorMsgParameterHasAnInvalidValue="{0}-{1} : this parameter has an invalid value : \"{2}\" = \"{3}\".";

        #endregion

        #region Variables

        private readonly List<PrintableDataElement> childs=new List<PrintableDataElement>();
        /// <summary>
        /// Subset of childs currently known to be selected; whether it is empty decides if this
        /// node stays selected when a child changes.
        /// </summary>
        private readonly List<PrintableDataElement> selectedChilds= new List<PrintableDataElement>();

        private readonly string id;
        private readonly string titleId;
        private readonly PrintableDataSet owner;

        /// <summary>
        /// Set only by the parent's child-management methods, which keep it consistent with that
        /// parent's childs list.
        /// </summary>
        private PrintableDataElement parent;

        private bool isEnabled;
        private bool isSelected;

        #endregion

        #region Constructor

        public PrintableDataElement(string myId, string myTitleId, PrintableDataSet myOwner)
        {
            id=myId;
            titleId=myTitleId;
            owner=myOwner;
        }
        #endregion
        
        #region Events

        public event SelectedStateChangedHandler selectedStateChangedEvent;
        #endregion

        #region Properties

        public string Id
        {
            get
            {
                return id;
            }
        }

        public string Title
        {
            get
            {
                // Resolved on every read through the owning set's DataToPrintManager and its
                // provider; a null owner or manager throws NullReferenceException.
                return owner.MyDataToPrintManager.GetDataToPrintTitle(titleId);
            }
        }

        public PrintableDataSet Owner
        {
            get
            {
                return owner;
            }
        }

        public PrintableDataElement Parent
        {
            get
            {
                return parent;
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

        public IList<PrintableDataElement> Childs
        {
            get
            {
                return childs.AsReadOnly();
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Routed as a change coming from this node itself, so even assigning the current
                // value sends it again to all children.
                ElementSelectedStateChanged(this, value);
            }
        }
        #endregion

        #region Functions

        protected virtual void ReactToSelectedStateChange(PrintableDataElement changeSourceElement)
        {

        }

        public void AddChild(PrintableDataElement child)
        {
            // Adding a child reports its current state to this node: a selected child selects this
            // node, while an unselected child deselects a selected node that has no other selected
            // children.
            if(!childs.Contains(child))
            {
                childs.Add(child);
                child.parent=this;
                
                ElementSelectedStateChanged(child, child.IsSelected);
            }
        }

        public void InsertChild(PrintableDataElement child, int index)
        {
            if(!childs.Contains(child))
            {
                // List.Insert throws ArgumentOutOfRangeException for an index below zero or above
                // the child count.
                childs.Insert(index, child);
                child.parent=this;
                
                ElementSelectedStateChanged(child, child.IsSelected);
            }
        }

        public void ReplaceChild(PrintableDataElement oldChild, PrintableDataElement newChild)
        {
            int childIndex=childs.IndexOf(oldChild);

            if(childIndex>=0)
            {
                // This only drops oldChild from this node's selected bookkeeping while it is still
                // a child; oldChild's own IsSelected is left untouched.
                ElementSelectedStateChanged(oldChild, false);
                oldChild.parent=null;
                childs[childIndex]=newChild;
                newChild.parent=this;
                ElementSelectedStateChanged(newChild, newChild.IsSelected);
            }
        }

        public void RemoveChild(PrintableDataElement child)
        {
            if(childs.Contains(child))
            {
                // Must run before the child leaves childs, because the child branch of
                // ElementSelectedStateChanged only matches current children; the child's own state
                // is not changed.
                ElementSelectedStateChanged(child, false);
                child.parent=null;
                childs.Remove(child);
            }
        }

        private void NotifySelectedStateChange()
        {
            if(selectedStateChangedEvent!=null)
            {
                selectedStateChangedEvent(this, isSelected);
            }
        }
        
        /// <summary>
        /// The subclass reaction runs before the event, and both see the new value already stored.
        /// </summary>
        private void ChangeSelectedState(bool selectedState, PrintableDataElement changeSourceElement)
        {
            isSelected=selectedState;
            
            // react to modifications 
            ReactToSelectedStateChange(changeSourceElement);

            // notify selected state changed
            NotifySelectedStateChange();
        }

        private void ElementSelectedStateChanged(PrintableDataElement changedElement, bool selectedState)
        {
            // Case one: the change comes from this node or its parent, so this node adopts the
            // state and forwards it downward.
            if(changedElement==parent || changedElement==this)
            {
                // Change is from itself or from parent 
                if(selectedState!=isSelected)
                {
                    ChangeSelectedState(selectedState, changedElement);

                    if(parent!=null)
                    {
                        // Tell the parent so its selectedChilds list and its own state follow; for
                        // example, selecting a leaf selects every ancestor that was not yet
                        // selected.
                        parent.ElementSelectedStateChanged(this, isSelected);
                    }
                }
                
                int nbChilds=childs.Count;

                // Runs even when this node's state did not change; each child sees the call as
                // coming from its parent and applies the same value.
                for(int child=0; child<nbChilds;++child)
                {
                    childs[child].ElementSelectedStateChanged(this, selectedState);
                }
            }
            else if(childs.Contains(changedElement))
            {
                bool
                    containsChangedElement=selectedChilds.Contains(changedElement);

                if(selectedState)
                {
                    if(!containsChangedElement)
                    {
                        selectedChilds.Add(changedElement);
                    }
                }
                else if(containsChangedElement)
                {
                    selectedChilds.Remove(changedElement);
                }

                // With children A and B both selected, deselecting A leaves B in the list and this
                // node stays selected; deselecting B as well empties the list and deselects this
                // node, which in turn notifies its own parent.
                if(selectedChilds.Count==0)
                {
                    if(isSelected)
                    {
                        ChangeSelectedState(false, changedElement);
                        
                        if(parent!=null)
                        {
                            parent.ElementSelectedStateChanged(this, isSelected);
                        }
                    }
                }
                else
                {
                    if(!isSelected)
                    {
                        ChangeSelectedState(true, changedElement);

                        if(parent!=null)
                        {
                            parent.ElementSelectedStateChanged(this, isSelected);
                        }
                    }

                }
            }
        }
        #endregion
    }
}
