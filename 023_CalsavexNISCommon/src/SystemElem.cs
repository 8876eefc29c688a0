/*
 * Base for elements that hang under a parent, recorded by ParentId, which works out which objects
 * count as their parents. An ordinary element's parents are the objects whose Id equals ParentId.
 * An element implementing ILogicalChild is instead matched to a logical parent. That parent is the
 * first object, among those sharing the child's direct parent or that parent itself, whose type
 * passes TypeofParent and whose per-type key equals the child's LogicalParentID. GetLogicalParents
 * and GetParents follow the same steps but differ in which types they key and in how Polon 6000
 * children are treated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SystemElem : AppObject
    {
        public SystemElem() { }

        public SystemElem(string name, long parentId) : base(name)
        {
            ParentId = parentId;
        }

        public long ParentId { get; set; }

        public override IEnumerable<AppObject> GetLogicalParents(IEnumerable<AppObject> elements)
        {
            var parents = s_emptyParents;

            // When no logical parent is found, the empty result from s_emptyParents is returned
            // rather than the direct parent.
            if (this is ILogicalChild asLogicalChild)
            {
                var central = elements.Where(e => e.Id == this.ParentId).FirstOrDefault();
                if (central != null)
                {
                    Func<Type, bool> isSameOrBaseFor = asLogicalChild.TypeofParent.IsSameOrBaseFor;
                    Func<AppObject, bool> isLogicalParent = (AppObject o) =>
                    {
                        long pid = 0;
                        // The key compared with LogicalParentID depends on the candidate's type:
                        // controller-like objects use their own Id, numbered objects use their
                        // number, and some Polon 6000 objects use a stored id. The first branch
                        // that matches wins, and unlisted types keep 0, so they can match only a
                        // child whose LogicalParentID is 0.
                        if (o is KaDeControlerBase || o is KaDeInuptGroupD || o is KaDeOutputGroupD || o is KantechServer || o is KaDeCentral ||
                            o is Polon6000 || o is KantechRestServer || o is KantechRestController || o is KantechRestDetector || o is KaDeControlerSim ||
                            o is PPOZZoneSim)
                        {
                            pid = o.Id;
                        }
                        else if (o is Partition)
                        {
                            pid = (o as Partition).PartitionNb;
                        }
                        else if (o is GalaxyDCMModule)
                        {
                            pid = (o as GalaxyDCMModule).ModuleNb;
                        }
                        else if (o is GalaxyKeypad)
                        {
                            pid = (o as GalaxyKeypad).KeypadNb;
                        }
                        else if (o is Hartmann)
                        {
                            pid = (o as Hartmann).HartmannNb;
                        }
                        else if (o is StentofonNode)
                        {
                            pid = (o as StentofonNode).Nb;
                        }
                        else if (o is Polon6000BaseLinearElement)
                            pid = (o as Polon6000BaseLinearElement).LogicalParentID;
                        else if (o is Polon6000Zone)
                            pid = (o as Polon6000Zone).LogicalParentID;
                        else if (o is Polon6000CentralModule)
                            pid = (o as Polon6000CentralModule).ParentId;
                        // Example: a child whose TypeofParent accepts Partition and whose
                        // LogicalParentID is 3 matches a Partition with PartitionNb 3, whatever
                        // that partition's Id is.
                        return isSameOrBaseFor(o.GetType()) && pid == asLogicalChild.LogicalParentID;
                    };
                    // Siblings under the same direct parent are searched first, excluding the
                    // element itself, and the first match in enumeration order is taken; the
                    // direct parent is tried only if no sibling matches.
                    var parentController = elements.OfType<SystemElem>().Where(x => x.ParentId == central.Id).Where(e => e != this && isLogicalParent(e)).FirstOrDefault();
                    if (parentController != null)
                    {
                        parents = new[] { parentController };
                    }
                    else if (isLogicalParent(central))
                    {
                        parents = new[] { central };
                    }
                }
            }
            else
            {
                parents = elements.Where(e => e.Id == this.ParentId).ToList();
            }
            return parents;
        }

        public override IEnumerable<AppObject> GetParents(IEnumerable<AppObject> elements)
        {
            var parents = s_emptyParents;

            if (this is ILogicalChild asLogicalChild)
            {
                // Polon 6000 logical children skip the logical search here and report their direct
                // parent.
                if (this is IPolon6000LogicalChild asPolon6000LogicalChild)
                {
                    parents = elements.Where(e => e.Id == this.ParentId).ToList();
                    return parents;
                }
                var central = elements.Where(e => e.Id == this.ParentId).FirstOrDefault();
                if (central != null)
                {
                    Func<Type, bool> isSameOrBaseFor = asLogicalChild.TypeofParent.IsSameOrBaseFor;
                    Func<AppObject, bool> isLogicalParent = (AppObject o) =>
                    {
                        long pid = 0;
                        // Polon6000 and Polon6000Zone are not named here as they are in
                        // GetLogicalParents, so unless they derive from a listed type their key
                        // stays 0.
                        if (o is KaDeControlerBase || o is KaDeInuptGroupD || o is KaDeOutputGroupD || o is KantechServer ||
                                o is KantechRestServer || o is KantechRestController || o is KaDeCentral || o is KantechRestDetector|| o is KaDeControlerSim||
                            o is PPOZZoneSim)
                        {
                            pid = o.Id;
                        }
                        else if (o is Partition)
                        {
                            pid = (o as Partition).PartitionNb;
                        }
                        else if (o is GalaxyDCMModule)
                        {
                            pid = (o as GalaxyDCMModule).ModuleNb;
                        }
                        else if (o is GalaxyKeypad)
                        {
                            pid = (o as GalaxyKeypad).KeypadNb;
                        }
                        else if (o is Hartmann)
                        {
                            pid = (o as Hartmann).HartmannNb;
                        }
                        else if (o is StentofonNode)
                        {
                            pid = (o as StentofonNode).Nb;
                        }
                        else if (o is Polon6000BaseLinearElement)
                            pid = (o as Polon6000BaseLinearElement).LogicalParentID;
                        else if (o is Polon6000CentralModule)
                            pid = (o as Polon6000CentralModule).ParentId;
                        return isSameOrBaseFor(o.GetType()) && pid == asLogicalChild.LogicalParentID;
                    };
                    var parentController = elements.OfType<SystemElem>().Where(x => x.ParentId == central.Id).Where(e => e != this && isLogicalParent(e)).FirstOrDefault();
                    if (parentController != null)
                    {
                        parents = new[] { parentController };
                    }
                    else if (isLogicalParent(central))
                    {
                        parents = new[] { central };
                    }
                }
            }
            else
            {
                // Non-logical children list every object whose Id equals ParentId, giving an empty
                // list when the parent is not among the elements.
                parents = elements.Where(e => e.Id == this.ParentId).ToList();
            }

            return parents;
        }
    }
}
