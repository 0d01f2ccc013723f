using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using nornevel;

namespace bellavel
{
    /// <summary>
    /// All racks of the active patch, in id order. The whole tree comes as a JSON array of racks;
    /// a single rack, module, page or parameter comes as its own object. Pages are counted across
    /// all racks and modules, so one flat index walks the whole tree.
    /// </summary>
    public class Racks
    {
        Dictionary<int, Rack> idToRack = new Dictionary<int, Rack>();
        List<Rack> list = new List<Rack>();
        // Kept from the last update, since deletes come without a page size.
        int paramsCountInPage = 1;

        /// <summary>
        /// An array replaces the whole tree, so racks missing from it drop out; an object updates
        /// the rack with its id.
        /// </summary>
        public void Update(JToken token, int paramsCountInPage)
        {
            this.paramsCountInPage = paramsCountInPage;
            if (token is JArray array)
            {
                var old = idToRack;
                idToRack = new Dictionary<int, Rack>();
                foreach (JToken current in array)
                {
                    int id = current.Value<int>("id");
                    idToRack[id] = old.TryGetValue(id, out Rack rack) ? rack : new Rack();
                    idToRack[id].Update(current, paramsCountInPage);
                }
            }
            else if (token is JObject)
            {
                GetRack(token.Value<int>("id")).Update(token, paramsCountInPage);
            }
            RebuildList();
        }

        /// <summary>
        /// A rack that is not known yet is made with just its id, so a module that comes before its
        /// rack is not lost.
        /// </summary>
        Rack GetRack(int rackId)
        {
            if (!idToRack.TryGetValue(rackId, out Rack rack))
            {
                rack = new Rack { id = rackId };
                idToRack[rackId] = rack;
                RebuildList();
            }
            return rack;
        }

        void RebuildList()
        {
            var racks = new List<Rack>(idToRack.Values);
            racks.Sort((Rack x, Rack y) => x.id - y.id);
            list = racks;
        }

        public void UpdateModule(JToken token, int rackId, int moduleId, int paramsCountInPage)
        {
            this.paramsCountInPage = paramsCountInPage;
            GetRack(rackId).UpdateModule(token, moduleId, paramsCountInPage);
        }

        public void UpdatePage(JToken token, int rackId, int moduleId, int pageId, int paramsCountInPage)
        {
            this.paramsCountInPage = paramsCountInPage;
            if (idToRack.TryGetValue(rackId, out Rack rack))
            {
                rack.UpdatePage(token, rackId, moduleId, pageId, paramsCountInPage);
            }
        }

        public void UpdateParameter(JToken token, int rackId, int moduleId, int parameterId, int paramsCountInPage)
        {
            this.paramsCountInPage = paramsCountInPage;
            if (idToRack.TryGetValue(rackId, out Rack rack))
            {
                rack.UpdateParameter(token, rackId, moduleId, parameterId, paramsCountInPage);
            }
        }

        public Parameter GetParameterById(int moduleId, int parameterId)
        {
            foreach (Rack rack in list)
            {
                var parameter = rack.GetParameterById(moduleId, parameterId);
                if (parameter != null)
                {
                    return parameter;
                }
            }
            return null;
        }

        public Parameter GetParameterById(int parameterId)
        {
            foreach (Rack rack in list)
            {
                var parameter = rack.GetParameterById(parameterId);
                if (parameter != null)
                {
                    return parameter;
                }
            }
            return null;
        }

        public Node FindObjectById(int objectId)
        {
            if (Utils.getObjectType(objectId) == ObjectType.RACK)
            {
                return idToRack.TryGetValue(objectId, out Rack rack) ? rack : null;
            }
            foreach (Rack rack in list)
            {
                var node = rack.FindObjectById(objectId);
                if (node != null)
                {
                    return node;
                }
            }
            return null;
        }

        public void DeleteObject(int objectId)
        {
            if (Utils.getObjectType(objectId) == ObjectType.RACK)
            {
                if (idToRack.Remove(objectId))
                {
                    RebuildList();
                }
                return;
            }
            foreach (Rack rack in list)
            {
                rack.DeleteObject(objectId, paramsCountInPage);
            }
        }

        public Page GetPage(int index)
        {
            foreach (Rack rack in list)
            {
                int count = rack.CountPages();
                if (index < count)
                {
                    return rack.GetPage(index);
                }
                index -= count;
            }
            return null;
        }

        public int CountPages()
        {
            int count = 0;
            foreach (Rack rack in list)
            {
                count += rack.CountPages();
            }
            return count;
        }
    }

    partial class Rack
    {
        /// <summary>
        /// Removes a module, or a parameter or page from the module that holds it; the module's
        /// pages are split again afterwards.
        /// </summary>
        public void DeleteObject(int objectId, int paramsCountInPage)
        {
            var type = Utils.getObjectType(objectId);
            if (type == ObjectType.MODULE)
            {
                if (idToModule.Remove(objectId))
                {
                    RebuildListFromId();
                }
                return;
            }
            foreach (Module module in list)
            {
                if (type == ObjectType.PARAMETER && module.idToParams.TryGetValue(objectId, out Parameter parameter))
                {
                    module.idToParams.Remove(objectId);
                    module.Parameters.Remove(parameter);
                    if (parameter.name != null && module.namesToParams.TryGetValue(parameter.name, out Parameter named) && named == parameter)
                    {
                        module.namesToParams.Remove(parameter.name);
                    }
                    foreach (Page page in module.idToPage.Values)
                    {
                        page.Parameters.Remove(parameter);
                    }
                    module.RebuildPages(paramsCountInPage);
                }
                else if (type == ObjectType.PAGE && module.idToPage.Remove(objectId))
                {
                    module.idToPageNew.Remove(objectId);
                    module.RebuildPages(paramsCountInPage);
                }
            }
        }
    }
}
