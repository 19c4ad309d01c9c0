using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Home.ObjectCatalogueBrowser  { 

    //  Note that each command that is supported by the action link system
    //  has its own regular expression so that we can decode it.

    public class ActionUrlHandler
    {
        /// <summary>
        /// Signature shared by the table's handlers: each gets the whole url and reports whether it
        /// consumed it.
        /// </summary>
        private delegate bool ActionHandlerDelegate(string url);

        public delegate void IDParameterDelegate(int objectID);

        public delegate void StringParameterDelegate(string s);

        public delegate void GUIDParameterDelegate(string objectUID);

        public delegate void ActionDelegate();

        public event IDParameterDelegate OnObjectSelected;

        public event IDParameterDelegate OnViewObjectsByResource;

        public event StringParameterDelegate OnViewObjectsByAuthor;

        public event ActionDelegate OnViewAllObjects;

        public event GUIDParameterDelegate OnAddObjectToInventory;

        public event GUIDParameterDelegate OnRemoveObjectFromInventory;

        public event ActionDelegate OnSortObjectsByName;

        public event ActionDelegate OnSortObjectsByInventory;

        public event ActionDelegate OnSortObjectsByUUID;

        /// <summary>
        /// Maps a command name to its ActionHandlerDelegate; lookups use the default case-sensitive
        /// string comparison, so "ShowObject" is not found.
        /// </summary>
        private  Hashtable m_HandlerTable;

        public ActionUrlHandler()
        {
            m_HandlerTable = new Hashtable();
            // Hashtable.Add throws on a duplicate key, so each command name may be registered only
            // once.
            RegisterHandlers();
        }

        private void RegisterHandlers()
        {
            m_HandlerTable.Add("showobject", new ActionHandlerDelegate(HandleShowObjectAction));
            m_HandlerTable.Add("viewallobjects", new ActionHandlerDelegate(HandleShowAllObjectsAction));
            m_HandlerTable.Add("inventory", new ActionHandlerDelegate(HandleInventoryAction));
            m_HandlerTable.Add("viewobjectsforresource", new ActionHandlerDelegate(HandleObjectsByResource));
            m_HandlerTable.Add("viewobjectsbyauthor", new ActionHandlerDelegate(HandleObjectsByAuthor));
            m_HandlerTable.Add("sortbyname", new ActionHandlerDelegate(HandleObjectsSortByName));
            m_HandlerTable.Add("sortbyinventory", new ActionHandlerDelegate(HandleObjectsSortByInventory));
            m_HandlerTable.Add("sortbyuuid", new ActionHandlerDelegate(HandleObjectsSortByUUID));
        }

        public bool Handle(string url)
        {
            bool handled = false;

            Regex testPattern = new Regex(@"action://(?<action>[\w]+)/");
            Match m = testPattern.Match(url);

            if (m.Success)
            {
                string action = m.Groups["action"].Value;

                if (m_HandlerTable.Contains(action))
                {
                    ActionHandlerDelegate handler = (ActionHandlerDelegate)m_HandlerTable[action];
                    // Every registered handler returns true, so false only means the command was
                    // not recognised.
                    handled = handler(url);
                }
            }

            return handled;
        }

        private bool HandleShowObjectAction(string url)
        {
            // Expects "?id=" followed by digits. Without it the group is empty and int.Parse
            // throws a FormatException; a value beyond int range throws an OverflowException.
            // Example: "?id=42" raises OnObjectSelected(42).
            Regex testPattern = new Regex(@"\?id=(?<ID>\d+)");
            Match m = testPattern.Match(url);
            int ID = int.Parse(m.Groups["ID"].Value);

            // The null check skips raising when nothing is subscribed, yet the url is still
            // reported as handled.
            if (OnObjectSelected != null)
            {
                OnObjectSelected(ID);
            }

            return true;
        }

        private bool HandleShowAllObjectsAction(string url)
        {
            if (OnViewAllObjects != null)
            {
                OnViewAllObjects();
            }

            return true;
        }

        private bool HandleObjectsByResource(string url)
        {
            // Same id rule as in HandleShowObjectAction, so a missing or non-numeric id throws
            // before any event is raised.
            Regex testPattern = new Regex(@"\?id=(?<ID>\d+)");
            Match m = testPattern.Match(url);
            int ID = int.Parse(m.Groups["ID"].Value);

            if (OnViewObjectsByResource != null)
            {
                OnViewObjectsByResource(ID);
            }

            return true;
        }

        private bool HandleObjectsByAuthor(string url)
        {
            // Letters, digits, underscores and whitespace are taken, so "?id=Some Author&x" passes
            // "Some Author". With no match an empty string is raised.
            Regex testPattern = new Regex(@"\?id=(?<ID>[\w\s]+)");
            Match m = testPattern.Match(url);
            string ID = m.Groups["ID"].Value;

            if (OnViewObjectsByAuthor != null)
            {
                OnViewObjectsByAuthor(ID);
            }

            return true;
        }

        private bool HandleInventoryAction(string url)
        {
            // Both parameters must appear in this order: "?action=add&uuid=ab-12" raises
            // OnAddObjectToInventory("ab-12"). With no match both groups are empty strings.
            Regex testPattern = new Regex(@"\?action=(?<action>[\w]+)&uuid=(?<UID>[\w-]+)");
            Match m = testPattern.Match(url);
            string action = m.Groups["action"].Value;
            string UUID = m.Groups["UID"].Value;

            // An action other than "add" or "remove" raises nothing but is still reported as
            // handled.
            if (action == "add")
            {
                if (OnAddObjectToInventory != null)
                {
                    OnAddObjectToInventory(UUID);
                }
            }
            else if (action == "remove" && OnRemoveObjectFromInventory != null)
            {
                OnRemoveObjectFromInventory(UUID);
            }

            return true;
        }

        private bool HandleObjectsSortByName(string url)
        {
            // The sort handlers ignore the url, so only the command name decides which event
            // fires.
            if (OnSortObjectsByName != null)
            {
                OnSortObjectsByName();
            }

            return true;
        }

        private bool HandleObjectsSortByInventory(string url)
        {
            if (OnSortObjectsByInventory != null)
            {
                OnSortObjectsByInventory();
            }

            return true;
        }

        private bool HandleObjectsSortByUUID(string url)
        {
            if (OnSortObjectsByUUID != null)
            {
                OnSortObjectsByUUID();
            }

            return true;
        }
    }
}
