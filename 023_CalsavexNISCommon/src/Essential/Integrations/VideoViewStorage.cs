/*
 * Keeps the video views and division templates in a process-wide instance that is loaded lazily
 * from the server through MessagesSender. After each load or update, every view is linked to the
 * division whose Name matches its DivisionID. Save sends both lists back, and Update replaces them
 * with lists received from elsewhere.
 */
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.QUASARENControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.Video.Core.Template;

namespace Calsavex.NIS.Common.Essential.Integrations
{
    public class VideoViewStorage
    {
        public List<VideoView> Views;

        public List<VideoDivisionTemplate> Divisions;

        static volatile VideoViewStorage instance;
        static object dual = new object();
        public static VideoViewStorage Instance
        {
            get
            {
                // Double-checked locking on a volatile field: the instance is built and loaded in
                // a local and published only after LoadFromServer succeeds, so other threads never
                // see a half-loaded object. If loading throws, Instance returns null and the next
                // access tries again.
                if (instance == null)
                {
                    lock (dual)
                    {
                        try
                        {
                            if (instance == null)
                            {
                                VideoViewStorage loaded = new VideoViewStorage();
                                loaded.LoadFromServer();
                                instance = loaded;
                            }

                        }
                        catch (Exception)
                        {
                            instance = null;
                        }
                    }
                }
                return instance;
            }
        }

        public void LoadFromServer()
        {
           VideoViewsAndDivisionPacket packet= MessagesSender.Instance.GetVideoViews();
            SetViewsAddDivisionsAndConnect(packet.VideoViews, packet.VideoDivision);

        }
        /// <summary>
        /// Replaces both lists and, for each view, uses the first division whose Name equals
        /// view.DivisionID. If no division matches, that view's Division is left as it was.
        /// </summary>
        void SetViewsAddDivisionsAndConnect(List<VideoView> UpdatedViews, List<VideoDivisionTemplate> UpdatedDivisions)
        {
            Views = UpdatedViews;
            Divisions = UpdatedDivisions;
            foreach(var view in Views)
            {
                var devission = Divisions.Where((VideoDivisionTemplate a) => { return a.Name == view.DivisionID; }).FirstOrDefault();
                if (devission != null)
                    view.Division = devission;
            }
        }

        /// <summary>
        /// First view with the given Id, or null if there is none.
        /// </summary>
        public VideoView GetView(long VideoViewId)
        {
            return Views.Where((VideoView v) => { return v.Id == VideoViewId; }).FirstOrDefault();
        }

        public bool Save()
        {
            return MessagesSender.Instance.SaveVideoViews(Views, Divisions);
        }

        /// <summary>
        /// Goes through the same linking step as a server load, so views received here also get
        /// their Division set.
        /// </summary>
        internal void Update(List<VideoView> UpdatedViews, List<VideoDivisionTemplate> UpdatedDivisions)
        {
            SetViewsAddDivisionsAndConnect(UpdatedViews, UpdatedDivisions);
        }
    }
}
