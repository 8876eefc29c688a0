using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using System.ComponentModel;
using System.IO;
using Quasaren.Save;
using static Quasaren.Common.Root;
using Quasaren.Common.Static;

namespace Quasaren.Devices.Groups
{
    /// <summary>
    /// Ordered list of stream ids that raises ItemsChanged when the list is edited, except through
    /// removeDeletedStreams.
    /// </summary>
    [Serializable]
    public class StreamsGroup : IQuasarenObject, IStreamsGroup
    {
        #region IQuasarenObject
        public int QuasarenId { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int QuasarenDBId { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string Description { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string TextState { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool Enabled { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool AllowControl { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsDisposedQuasarenObject { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        #endregion

        public string Name { get; set; } = "Group";


        /// <summary>
        /// список камер
        /// </summary>
        public List<int> StreamIdList { get; private set; } = new List<int>();

        public event PropertyChangedEventHandler ItemsChanged;

        /// <summary>
        /// Get the index of a camera
        /// </summary>
        /// <param name="item">id of camera</param>
        /// <returns></returns>
        public int IndexOf(int item)
        {
            return StreamIdList.IndexOf(item);
        }

        /// <summary>
        /// Add a camera at the end of the current list
        /// </summary>
        /// <param name="id">id of camera</param>
        public void Add(int id)
        {
            // Unlike the list overloads, this one does not check for duplicates, so the same id
            // can be added twice.
            StreamIdList.Add(id);
            OnItemsChanged();
        }

        /// <summary>
        /// Add a list of camera in the cameras' list at the end if they're not present in
        /// </summary>
        /// <param name="items">list of cameras id to be added</param>
        public void Add(List<int> items)
        {
            // Ids already in the list, or repeated within items, are skipped. ItemsChanged fires
            // once, even when nothing was added.
            foreach (var item in items)
            {
                if (!StreamIdList.Contains(item)) StreamIdList.Add(item);
            }
            OnItemsChanged();
        }

        /// <summary>
        /// Add a list of camera in the current list at a specified index if they're not present in
        /// If a camera is already present in the list, it is moved to the desired index
        /// </summary>
        /// <param name="items">id of camera</param>
        public void Add(List<int> items, int index)
        {
            // Items go directly after position index, in order. For example, [1,2,3,4] with items
            // [5,6] and index 1 gives [1,2,5,6,3,4]. Index -1 puts them at the front. Index must
            // be below Count, or Insert throws.
            int correctedIndex = index;
            foreach (var item in items)
            {
                if (StreamIdList.Contains(item))
                {
                    int currIndex = StreamIdList.IndexOf(item);
                    StreamIdList.RemoveAt(currIndex);
                    // Removing an entry at or before the insert point shifts it left by one. For
                    // example, [1,2,3,4] with items [1] and index 2 gives [2,3,1,4].
                    if (currIndex <= correctedIndex) correctedIndex--;
                }
                if (!StreamIdList.Contains(item))
                {
                    StreamIdList.Insert(++correctedIndex, item);
                }
                // Fires once per item, inside the loop; an empty items list fires nothing.
                OnItemsChanged();
            }
        }

        /// <summary>
        /// Remove a camera
        /// </summary>
        /// <param name="item">id of camera</param>
        public void Remove(int item)
        {
            // ItemsChanged fires only when the id was present. List.Remove takes out only the
            // first occurrence.
            if (StreamIdList.Contains(item))
            {
                StreamIdList.Remove(item);
                OnItemsChanged();
            }
        }

        protected void OnItemsChanged()
        {
            ItemsChanged?.Invoke(this, new PropertyChangedEventArgs("Items"));
        }

        /// <summary>
        /// Raises no ItemsChanged, so the container's TimeLastModification is not advanced. Each id
        /// removes only one occurrence.
        /// </summary>
        public void removeDeletedStreams(int[] streamId)
        {
            foreach (int id in streamId)
            {
                StreamIdList.Remove(id);
            }
        }

        public string CloseInit(ICmd cmd)
        {
            throw new NotImplementedException();
        }
        
        public IQuasarenObject GetQuasarenObject(int _quasarenId)
        {
            throw new NotImplementedException();
        }

        public string OpenInit(ICmd cmd)
        {
            throw new NotImplementedException();
        }

        public bool Visible { get; set; } = true;
    }

    /// <summary>
    /// Ordered set of stream groups for the current user group, saved and loaded as one binary
    /// file.
    /// </summary>
    [Serializable]
    public class StreamsGroupsContainer
    {
        /// <summary>
        /// Time Last Modification (only changes in the number of groups)
        /// </summary>
        public DateTime TimeLastModification
        {
            // Advanced by Add, Remove and Move, and also whenever any contained group raises
            // ItemsChanged. It uses local time (DateTime.Now).
            get => lastModification;
        }
        private DateTime lastModification = DateTime.Now;

        /// <summary>
        /// Add a group to the current list
        /// </summary>
        /// <param name="group">the group to be added</param>
        public void Add(IStreamsGroup group)
        {
            Groups.Add(group);
            // Adding the same group twice subscribes the handler twice. One Remove then leaves one
            // subscription in place.
            group.ItemsChanged += ItemsChanged;
            lastModification = DateTime.Now;
        }

        /// <summary>
        /// Remove a group from the current list
        /// </summary>
        /// <param name="group">the group to be removed</param>
        public void Remove(IStreamsGroup group)
        {
            // Even when the group is not in the list, the timestamp is still advanced.
            Groups.Remove(group);
            group.ItemsChanged -= ItemsChanged;
            lastModification = DateTime.Now;
        }

        /// <summary>
        /// The moved groups end up directly after place, in the order given. For example,
        /// [A,B,C,D,E] with move [D,E] after B gives [A,B,D,E,C]. Every group to move must be in
        /// Groups, or RemoveAt(-1) throws.
        /// </summary>
        public void Move(List< IStreamsGroup> groupsToMove, IStreamsGroup place)
        {
            int corIndex = Groups.IndexOf(place);
            foreach(var group in groupsToMove )
            {
                int currIndex = Groups.IndexOf(group);
                Groups.RemoveAt(currIndex);
                // Taking out an item that sits after the insert point does not shift it, so the
                // index moves up one to stay after the previous insert.
                if (currIndex > corIndex) corIndex++;
                Groups.Insert(corIndex, group);
            }
            lastModification = DateTime.Now;
        }

        private void ItemsChanged(object sender, PropertyChangedEventArgs e)
        {
            lastModification = DateTime.Now;
        }

        /// <summary>
        /// returns the path to the xml configuration file for camera groups
        /// </summary>
        private static string DeviceGroupConfigurationPath
        {
            // Throws if UserManager or its CurrentGroup is null. SaveGroups turns that into false.
            // The load method checks UserManager first.
            get { return Path.Combine(Paths.UsersConfigurationDirectory, BaseQuasarenRoot.UserManager.CurrentGroup.QuasarenId.ToString()); }
        }

        /// <summary>
        /// Сохранить список групп виртуальных ПТЗ камер
        /// </summary>
        /// <param name="groups">Список групп виртуальных ПТЗ</param>
        /// <returns>Код выполнения операции</returns>
        public static bool SaveGroups(StreamsGroupsContainer groups)
        {
            try
            {
                // An exception from creating the directory or saving makes the method return false
                // instead of throwing.
                if (!Directory.Exists(DeviceGroupConfigurationPath))
                    Directory.CreateDirectory(DeviceGroupConfigurationPath);

                var filePath = Path.Combine(DeviceGroupConfigurationPath, "StreamsGroups.nconfig");

                SaveClass.Save(filePath, groups, Seldelor.Utilities.Serializers.SerializationMethod.Binary, false);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Загрузить список групп камер виртуальных ПТЗ пользователя
        /// </summary>
        /// <param name="groups">Список групп камер</param>
        /// <returns>Код выполнения операции</returns>
        public static bool LoadChannelGroupFromUserGroup(out StreamsGroupsContainer groups)
        {
            try
            {
                // Exceptions from the path lookup or from SaveClass.Load go to the caller. Unlike
                // SaveGroups, nothing here catches them.
                if (BaseQuasarenRoot.UserManager != null)
                {
                    var filePath = Path.Combine(DeviceGroupConfigurationPath, "StreamsGroups.nconfig");

                    SaveClass.Load(filePath, out groups, Seldelor.Utilities.Serializers.SerializationMethod.Binary);

                    // On every normal return, groups is non-null: an empty container is given when
                    // nothing was loaded, with false as the result.
                    if (groups == null)
                    {
                        groups = new StreamsGroupsContainer();
                        return false;
                    }

                    return true;
                }
            }
            finally { }

            groups = new StreamsGroupsContainer();
            return false;
        }

        /// <summary>
        /// Список групп виртуальных ПТЗ камер
        /// </summary>
        public List<IStreamsGroup> Groups { get; private set; } = new List<IStreamsGroup>();
    }
}
