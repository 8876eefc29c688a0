/*
 * Static query helpers that find controllers and their elements in the global AppObjects.Instance
 * collection. Most methods forward to GetValbeBexControllerElementOfType or its twin, which select
 * objects by runtime type with OfType and keep those whose ContID equals the given controller id.
 * Nothing is cached, and every call returns a new list.
 */
using System.Collections.Generic;
using System.Linq;
using ZENRIREN.Entities;
using ZENRIREN.Entities.Enums;

namespace Calsavex.NIS.Common
{
    public static class ValbeBexAppObjectsManager
    {
        /// <summary>
        /// Searches the elements of type T whose ContID is objectId for one whose Nb equals Number.
        /// The runtime type must equal T exactly, so instances of classes derived from T are
        /// skipped. Returns the first match as AppObject, or null when nothing matches or the match
        /// is not an AppObject.
        /// </summary>
        public static AppObject SpecificElement<T>(int Number, long objectId) where T : IValbeBexElementIdentifiable
        {
            return GetElementsOfType<T>(objectId).Where(x => x.Nb == Number && x.GetType() == typeof(T)).FirstOrDefault() as AppObject;
        }

        public static List<T> SpecificElements<T>(long contId) where T : IValbeBexElementIdentifiable
        {
            return GetElementsOfType<T>(contId);
        }

        /// <summary>
        /// Despite its different name, this filters the same way as GetElementsOfType: by type T
        /// and by ContID equal to id.
        /// </summary>
        public static List<T> GetElementsOfTypeWhereId<T>(long id) where T : IValbeBexElement
        {
            return GetValbeBexElementsOfTypeWhereContId<T>(id);
        }

        public static List<T> GetAllControllersOfType<T>() where T : IValbeBexController
        {
            return GetValbeBexAllControllersOfType<T>();
        }
        
        /// <summary>
        /// Returns null when the id is unknown or the object is not a ValbeBexControllerBase.
        /// </summary>
        public static ValbeBexControllerBase GetControllerWhereId(long id)
        {
            return AppObjects.Instance.GetAppObjectById(id) as ValbeBexControllerBase;
        }

        /// <summary>
        /// Returns every controller object whose ContID equals id, which differs from
        /// GetControllerWhereId's lookup by object id.
        /// </summary>
        public static List<ValbeBexControllerBase> GetControllers(long id)
        {
            return GetValbeBexControllerElementOfType<ValbeBexControllerBase>(id);
        }

        public static List<T> GetElementsOfType<T>(long contId) where T : IValbeBexElement
        {
            return GetValbeBexControllerElementOfType<T>(contId);
        }

        public static List<T> GetSettableElementsOfType<T>(long contId) where T : IValbeBexSettableElement
        {
            return GetValbeBexControllerElementOfType<T>(contId);
        }

        public static List<ValbeBexReader> GetControllerReaders(long contId)
        {
            return GetValbeBexControllerElementOfType<ValbeBexReader>(contId);
        }

        /// <summary>
        /// Both this method and GetValbeBexControllerElementOfType filter the global collection by
        /// ContID. Each call scans the whole collection and returns a new list.
        /// </summary>
        public static List<T> GetValbeBexElementsOfTypeWhereContId<T>(long contId) where T : IValbeBexElement
        {
            return AppObjects.Instance.Collection.OfType<T>().Where(x => x.ContID == contId).ToList();
        }

        /// <summary>
        /// Filters by type only, with no ContID check, so controllers of every id are included.
        /// </summary>
        public static List<T> GetValbeBexAllControllersOfType<T>() where T : IValbeBexController
        {
            return AppObjects.Instance.Collection.OfType<T>().ToList();
        }

        public static List<T> GetValbeBexControllerElementOfType<T>(long contId) where T : IValbeBexElement
        {
            return AppObjects.Instance.Collection.OfType<T>().Where(x => x.ContID == contId).ToList();
        }

    }
}
