/*
 * Builds an in-memory tree of racks, modules, parameters and pages from JSON tokens, either all at
 * once or one object at a time by id. A module keeps its parameters in maps by name and by id. Its
 * pages refer to parameters by name, so parameters have to be loaded before pages. Each module's
 * pages are sorted by id and cut into display pages of a fixed parameter count. The rack keeps its
 * modules sorted by id and treats all their display pages as one indexed list. Lookups by id walk
 * that sorted module list.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Util;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using nornevel;
using System;
using System.Collections.Generic;
using Java.Lang;
using Exception = System.Exception;
using BluetoothException = System.Exception;

namespace bellavel
{
    /// <summary>
    /// Base for every object in the tree. Update reads id, name and title from a token, and a
    /// missing name or title becomes null.
    /// </summary>
    public class Node
    {
        public int id;
        public string name;
        public string title;

        public virtual void Update(JToken token)
        {
            this.id = token.Value<int>("id");
            this.name = token["name"]?.ToString();
            this.title = token["title"]?.ToString();
        }

        /// <summary>
        /// Copies only the three base fields. Split uses it so each split page keeps the source
        /// page's id and title.
        /// </summary>
        public void Copy(Node node)
        {
            this.id = node.id;
            this.name = node.name;
            this.title = node.title;
        }
    }

    /// <summary>
    /// A module's controllable value. Value, min and max are normalized to its Type, so Type must
    /// be set before any of them.
    /// </summary>
    public class Parameter : Node
    {
        public enum Type
        {
            FLOAT,
            INTEGER,
            BOOLEAN
        }

        public enum ControlType
        {
            SLIDER,
            BUTTON
        }

        public Parameter.Type type;
        public float min { get; private set; }
        public float max { get; private set; }
        public string unit;
        public string curveType;
        public Parameter.ControlType controlType;

        float _value;
        public float value
        {
            get { return this._value; }
            // The setter passes the number through normalizedValue, so reads return the normalized
            // number; for example, 2.7 becomes 2 for INTEGER.
            set { this._value = Parameter.normalizedValue(value, type); }
        }

        int? _mappedCC;
        public int? mappedCC
        {
            get { return this._mappedCC; }
            // MappingChanged fires only when the mapping differs, null included, so applying the
            // same CC again raises nothing.
            set
            {
                if (this._mappedCC != value)
                {
                    this._mappedCC = value;
                    this.MappingChanged?.Invoke(this._mappedCC);
                }
            }
        }

        /// <summary>
        /// Ids of the owning module and rack. Module.UpdateParameter sets them; they are not read
        /// from the token.
        /// </summary>
        public int module;
        public int rack;

        public Action<float> ValueChanged;
        public Action<int?> MappingChanged;

        public override void Update(JToken token)
        {
            base.Update(token);

            // Any type string other than "int" or "bool", or a missing one, leaves FLOAT.
            type = Parameter.Type.FLOAT;
            var typeString = token["type"]?.ToString();
            if (typeString != null)
            {
                switch (typeString)
                {
                    case "int":
                        type = Parameter.Type.INTEGER;
                        break;
                    case "bool":
                        type = Parameter.Type.BOOLEAN;
                        break;
                    default:
                        type = Parameter.Type.FLOAT;
                        break;
                }
            }
            // Type is set above, so the bounds and value are normalized with it; for a bool, a
            // maximum of 1 stays 1 and a minimum of 0.3 becomes 0.
            min = Parameter.normalizedValue(token.Value<float>("minimum"), type);
            max = Parameter.normalizedValue(token.Value<float>("maximum"), type);
            value = token.Value<float>("value");
            unit = token["unit"]?.ToString();
            curveType = token["curveType"]?.ToString();
            {
                // A missing ctrlType counts as "slider", and only "button" selects BUTTON.
                var ctrlType = token["ctrlType"]?.ToString() ?? "slider";
                if (ctrlType == "button")
                {
                    this.controlType = Parameter.ControlType.BUTTON;
                }
                else
                {
                    this.controlType = Parameter.ControlType.SLIDER;
                }
            }

            // A missing or null midi_cc clears the mapping, which raises MappingChanged if a
            // mapping was set.
            mappedCC = token.Value<int?>("midi_cc");

            // Fires on every update, even when the value is unchanged.
            ValueChanged?.Invoke(value);
        }

        public static float normalizedValue(float value, Parameter.Type type)
        {
            switch (type)
            {
                case Parameter.Type.INTEGER:
                    // Uses floor, not truncation, so -0.5 becomes -1.
                    return (float)System.Math.Floor(value);
                case Parameter.Type.BOOLEAN:
                    // Exactly 0.5 becomes 0, and anything above it becomes 1.
                    return value > 0.5 ? 1 : 0;
            }
            return value;
        }
    }

    /// <summary>
    /// A group of parameters shown together. It holds references to the module's Parameter objects,
    /// not copies.
    /// </summary>
    public class Page : Node
    {
        public List<Parameter> Parameters = new List<Parameter>();

        public void Update(JToken token, Dictionary<string, Parameter> namesToParams)
        {
            base.Update(token);

            // Parameters are resolved by name through the module's map, so the module's parameters
            // must already be loaded. Names with no match are skipped.
            Parameters.Clear();
            if (token["parameters"] is JArray paramList)
            {
                foreach (JToken paramName in paramList)
                {
                    // Interpolation turns a JSON string value into its bare text, which is the
                    // form of the map's keys.
                    if (namesToParams.ContainsKey($"{paramName}"))
                    {
                        Parameters.Add(namesToParams[$"{paramName}"]);
                    }
                }
            }
        }

        /// <summary>
        /// Cuts the page into display pages of at most paramsCount parameters, all sharing this
        /// page's id.
        /// </summary>
        public List<Page> Split(int paramsCount)
        {
            List<Page> list = new List<Page>();
            // A page that already fits is returned as this very instance, not a copy.
            if (Parameters.Count <= paramsCount)
            {
                list.Add(this);
                return list;
            }

            Page page = null;
            int currentCount = 0;
            for (int i = 0; i < Parameters.Count; i++)
            {
                // A new chunk starts at the first parameter and whenever the previous chunk is
                // full. For example, 7 parameters at 3 per page give "T 1" with 3, "T 2" with 3
                // and "T 3" with 1. With paramsCount 0 or less, only the first check ever fires,
                // so every parameter lands in one page titled "T 1".
                if (currentCount == 0 || currentCount == paramsCount)
                {
                    page = new Page();
                    list.Add(page);
                    page.Copy(this);
                    page.title = $"{title} {list.Count}";
                    currentCount = 0;
                }
                page.Parameters.Add(Parameters[i]);
                ++currentCount;
            }
            return list;
        }
    }

    /// <summary>
    /// Holds a module's parameters, indexed by name and by id, and its pages. Pages is the sorted,
    /// split list built from idToPage.
    /// </summary>
    public class Module : Node
    {
        public Dictionary<string, Parameter> namesToParams = new Dictionary<string, Parameter>();
        /// <summary>
        /// Update does not clear this map, so a parameter keeps its object, and the handlers
        /// attached to it, across full module updates.
        /// </summary>
        public Dictionary<int, Parameter> idToParams = new Dictionary<int, Parameter>();
        public List<Parameter> Parameters = new List<Parameter>();
        public List<Page> Pages = new List<Page>();

        public Dictionary<int, Page> idToPage = new Dictionary<int, Page>();
        /// <summary>
        /// Collects the pages seen during an Update. After the swap at the end of Update, it is the
        /// same dictionary as idToPage.
        /// </summary>
        public Dictionary<int, Page> idToPageNew = new Dictionary<int, Page>();

        /// <summary>
        /// Registers the parameter under the name and id read from the token, not under the id the
        /// caller looked it up by.
        /// </summary>
        public void UpdateParameter(Parameter parameter, JToken token, int rack)
        {
            parameter.Update(token);
            parameter.module = this.id;
            parameter.rack = rack;

            namesToParams[parameter.name] = parameter;
            idToParams[parameter.id] = parameter;
            // Contains compares references, so a reused parameter is listed only once.
            if (!Parameters.Contains(parameter)) Parameters.Add(parameter);
        }

        public void RebuildPages(int paramsCountInPage)
        {
            List<Page> list = new List<Page>();
            list.AddRange(idToPage.Values);
            // Pages are ordered by id before splitting, so the display order does not depend on
            // the order pages arrived in.
            list.Sort((Page x, Page y) => x.id - y.id);
            Pages.Clear();
            foreach (var page in list)
            {
                var pages = page.Split(paramsCountInPage);
                Pages.AddRange(pages);
            }
        }

        private void UpdatePageInternal(JToken token, int pageId, int paramsCountInPage)
        {
            if (!idToPage.TryGetValue(pageId, out Page page))
            {
                page = new Page();
                idToPage[pageId] = page;
            }
            // Known pages go in too, or a full module update would drop every page it already had.
            idToPageNew[pageId] = page;

            page.Update(token: token, namesToParams: namesToParams);
        }

        /// <summary>
        /// Rebuilds the split list right away, so a single-page change shows up in Pages.
        /// </summary>
        public void UpdatePage(JToken token, int rackId, int moduleId, int pageId, int paramsCountInPage)
        {
            this.UpdatePageInternal(token, pageId, paramsCountInPage);
            this.RebuildPages(paramsCountInPage);
        }

        /// <summary>
        /// An unknown id gets a new Parameter. Pages are not rebuilt here, so a new parameter
        /// appears in no page until its page or module is updated.
        /// </summary>
        public void UpdateParameter(JToken token, int rackId, int paramId)
        {
            Parameter parameter;
            if (!idToParams.TryGetValue(paramId, out parameter))
            {
                parameter = new Parameter();
            }

            UpdateParameter(parameter: parameter, token: token, rack: rackId);
        }

        public void Update(JToken token, int rack, int paramsCountInPage)
        {
            base.Update(token);
            // namesToParams and Parameters are rebuilt from the token, while idToParams is kept so
            // parameter objects can be reused.
            this.namesToParams.Clear();
            this.Parameters.Clear();

            if (token["parameters"] is JArray paramList)
            {
                foreach (JToken current in paramList)
                {
                    int id = current.Value<int>("id");
                    UpdateParameter(current, rack, id);
                }
            }

            // Starts a fresh map; after the swap below, pages absent from the token are gone from
            // idToPage.
            idToPageNew = new Dictionary<int, Page>();
            if (token["pages"] is JArray pageList)
            {
                foreach (JToken current in pageList)
                {
                    UpdatePageInternal(current, current.Value<int>("id"), paramsCountInPage);
                }
            }
            idToPage = idToPageNew;

            this.RebuildPages(paramsCountInPage);
        }
    }

    partial class Rack : Node
    {
        /// <summary>
        /// Modules sorted by id. Every lookup and page index goes through this list, so it must be
        /// rebuilt after idToModule changes.
        /// </summary>
        List<Module> list = new List<Module>();
        Dictionary<int, Module> idToModule = new Dictionary<int, Module>();

        public void Update(JToken token, int paramsCountInPage)
        {
            base.Update(token);
            // Because the map is cleared, each module in the token is built as a new Module, and
            // modules missing from the token are dropped.
            this.idToModule.Clear();

            if (token["modules"] is JArray moduleList)
            {
                foreach (JToken current in moduleList)
                {
                    if (current != null)
                    {
                        UpdateModuleInside(current, current.Value<int>("id"), paramsCountInPage);
                    }
                }
            }
            RebuildListFromId();
        }

        public void RebuildListFromId()
        {
            List<Module> list = new List<Module>();
            list.AddRange(this.idToModule.Values);
            // Comparing by subtraction gives ascending id order.
            list.Sort((Module x, Module y) => x.id - y.id);
            this.list = list;
        }

        public void UpdateModuleInside(JToken token, int moduleId, int paramsCountInPage)
        {
            if (!this.idToModule.TryGetValue(moduleId, out Module module))
            {
                module = new Module();
                this.idToModule[moduleId] = module;
            }
            // The module's parameters take this rack's id.
            module.Update(token, this.id, paramsCountInPage);
        }

        public void UpdateModule(JToken token, int moduleId, int paramsCountInPage)
        {
            UpdateModuleInside(token, moduleId, paramsCountInPage);
            RebuildListFromId();
        }

        /// <summary>
        /// Only modules already in the list are reached, so an unknown module id changes nothing.
        /// </summary>
        public void UpdatePage(JToken token, int rackId, int moduleId, int pageId, int paramsCountInPage)
        {
            foreach (Module module in this.list)
            {
                if (module.id == moduleId)
                {
                    module.UpdatePage(token, rackId, moduleId, pageId, paramsCountInPage);
                }
            }
        }

        public void UpdateParameter(JToken token, int rackId, int moduleId, int parameterId, int paramsCountInPage)
        {
            foreach (Module module in this.list)
            {
                if (module.id == moduleId)
                {
                    module.UpdateParameter(token, rackId, parameterId);
                    break;
                }
            }
        }

        /// <summary>
        /// Searches only modules with the given id and returns null when the module or the
        /// parameter is unknown.
        /// </summary>
        public Parameter GetParameterById(int moduleId, int parameterId)
        {
            foreach (Module module in this.list)
            {
                if (module.id == moduleId)
                {
                    if (module.idToParams.TryGetValue(parameterId, out Parameter parameter))
                    {
                        return parameter;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Checks modules in id order and returns the first match.
        /// </summary>
        public Parameter GetParameterById(int parameterId)
        {
            foreach (Module module in this.list)
            {
                if (module.idToParams.TryGetValue(parameterId, out Parameter parameter))
                {
                    return parameter;
                }
            }
            return null;
        }

        /// <summary>
        /// Treats all modules' pages as one list in module order. With modules of 3 and 2 pages,
        /// index 4 passes the first module, becomes 1, and returns the second module's Pages[1]. An
        /// index past the end gives null.
        /// </summary>
        public Page GetPage(int index)
        {
            foreach (Module module in this.list)
            {
                if (module.Pages.Count > index)
                {
                    return module.Pages[index];
                }

                index -= module.Pages.Count;
            }
            return null;
        }

        public int CountPages()
        {
            int count = 0;
            foreach (Module module in this.list)
            {
                count += module.Pages.Count;
            }
            return count;
        }

        /// <summary>
        /// The id alone decides the object type. There is no RACK case, so a rack id always yields
        /// null. Pages are looked up through idToPageNew.
        /// </summary>
        internal Node FindObjectById(int objectId)
        {
            ObjectType type = nornevel.Utils.getObjectType(objectId);

            foreach (Module module in this.list)
            {
                switch (type)
                {
                    case ObjectType.MODULE:
                        {
                            if (module.id == objectId)
                            {
                                return module;
                            }
                            break;
                        }
                    case ObjectType.PARAMETER:
                        {
                            if (module.idToParams.TryGetValue(objectId, out Parameter parameter))
                            {
                                return parameter;
                            }
                            break;
                        }
                    case ObjectType.PAGE:
                        {
                            if (module.idToPageNew.TryGetValue(objectId, out Page page))
                            {
                                return page;
                            }
                            break;
                        }
                }
            }
            return null;
        }
    }
}
