/*
 * Loads a Polon 6000 system from an XML file on a background thread and merges the built objects
 * into the configured object list. SetRefer must be called first to supply the target object, the
 * list, the file name and the ConfigDevices control. StartReadingConfigurationXML6000 starts at
 * most one reader thread at a time. The reader builds objects with Polon6000Builder, which polls
 * ExitReadingFromXML6000 so StopXMLThread can end the build early. After a completed build, the
 * target's old children are removed from a copy of the list, the new objects are appended, and the
 * result goes to DisplayXMLConfiguration.
 */
using Calsavex.NIS.Client.Devices.PolonFactory.P6000;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Utilities;
using Utilities.Enums;

namespace Calsavex.NIS.Client.PolonFactory.P6000
{
    public  class Polon_6000_Factory
    {
        #region Variable

        /// <summary>
        /// Set by the reader from the builder's result and appended to the merged list.
        /// </summary>
        public List<AppObject> newPolonAppObjects;

        /// <summary>
        /// Set to true on every read request, even one ignored because a reader is running; nothing
        /// here resets it.
        /// </summary>
        private bool wasReadingXML;

        public string filename;

        private ConfigDevices configControl;

        public AppObject objectToConfigure;

        private List<AppObject> appObjects;

        private bool stopReadingFromXML6000;

        /// <summary>
        /// Non-null from the moment a reader starts until the reader clears it; StopXMLThread waits
        /// on this reference.
        /// </summary>
        private System.Threading.Thread xml6000Thread;

        public Polon6000Builder polonBuilder;

        #endregion Variable

        #region Property

        public bool WasReadingXML
        {
            get { return wasReadingXML; }
            set { wasReadingXML = value; }
        }

        #endregion Property

        #region Methods

        /// <summary>
        /// Only the references are stored, so items later added to or removed from the caller's
        /// list are seen by the reader.
        /// </summary>
        internal void SetRefer(ref AppObject objectToConfigure, ref List<AppObject> appObjects, string filename, ConfigDevices ConfigControl)
        {
            this.appObjects = appObjects;
            this.filename = filename;
            this.objectToConfigure = objectToConfigure;
            configControl = ConfigControl;
        }

        public void StartReadingConfigurationXML6000()
        {
            WasReadingXML = true;
            // A request made while a reader exists starts nothing new, and that reader keeps the
            // file name it already read.
            if (xml6000Thread == null)
            {
                xml6000Thread = new System.Threading.Thread(new System.Threading.ThreadStart(ReadConfigurationFromXML6000));
                xml6000Thread.IsBackground = true;
                xml6000Thread.Start();
            }
        }

        /// <summary>
        /// Returns only after the reader has cleared xml6000Thread. That happens when the reader
        /// thread finishes, after the builder has polled ExitReadingFromXML6000 or the read ends.
        /// If no reader is running, it returns at once.
        /// </summary>
        public void StopXMLThread()
        {
            if (xml6000Thread != null)
            {
                stopReadingFromXML6000 = true;
            }

            while (xml6000Thread != null)
            { }
        }

        /// <summary>
        /// The builder calls this as a callback. It returns true while a stop is requested. The
        /// reader thread resets the thread reference and the flag when it finishes.
        /// </summary>
        private bool ExitReadingFromXML6000()
        {
            if (stopReadingFromXML6000)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Used on the no-system-element path and the error path; it resets both shared fields so a
        /// new read can start and StopXMLThread can return.
        /// </summary>
        private void CleanReadingFromXML6000()
        {
            configControl.HideStatusWindow();
            configControl.ShowMessageWindow();
            stopReadingFromXML6000 = false;
            xml6000Thread = null;
        }

        private void ReadConfigurationFromXML6000()
        {
            if (objectToConfigure is Polon6000)
            {
                try
                {
                    long oIdToNonConfigure = objectToConfigure.Id;

                    polonBuilder = new Polon6000Builder(configControl.lStatus);
                    configControl.ShowStatusWindow();
                
                    XmlDocument systemXMLDocument = new XmlDocument();
                    systemXMLDocument.Load(filename);
                    // A document without any "system" element skips building and only runs the
                    // cleanup.
                    if (systemXMLDocument.GetElementsByTagName("system").Count > 0)
                    {
                        Polon6000SetupSystem setupsys = Polon6000SetupSystem.CreateNew(systemXMLDocument);
                        newPolonAppObjects = polonBuilder.CreatePolon6000(objectToConfigure as Polon6000, setupsys, oIdToNonConfigure, ExitReadingFromXML6000);
        
                        configControl.HideStatusWindow();

                        // On a stop request, the built objects are discarded: there is no merge,
                        // no display, and no message window.
                        if (stopReadingFromXML6000)
                        {
                            stopReadingFromXML6000 = false;
                            xml6000Thread = null;
                            return;
                        }

                        // The removal works on a new list, so appObjects itself keeps its items.
                        List<AppObject> listObjectsFullConfiguration = new List<AppObject>(appObjects);
                        RemoveOldConfiguration(ref listObjectsFullConfiguration);

                        //logika usuwania starych obiektów

                        listObjectsFullConfiguration.AddRange(newPolonAppObjects);
        
                        configControl.DisplayXMLConfiguration(listObjectsFullConfiguration);

                        stopReadingFromXML6000 = false;
                        xml6000Thread = null;
                    }
                    else
                    {
                        CleanReadingFromXML6000();
                    }
                }
                catch (Exception e)
                {
                    LogsTools.AddLog("ReadConfiguration6000FromXML:  " + e.Message, LogSectionType.Configuration, LogsType.Error);
                    CleanReadingFromXML6000();
                }
            }
        }

        private void RemoveOldConfiguration(ref List<AppObject> listAppObjects6000)
        {
            // Removes, in order: Slave6000 children of the target; each direct SystemElem child,
            // after the children of linear elements and zones and the grandchildren under a zone's
            // linear elements; then the target itself. Example: zone 20 under target 10, linear
            // element 30 under 20, element 40 under 30 are removed as 40, 30, 20 and then 10.
            List<AppObject> lastSlaves6000 = listAppObjects6000.Where(appOb => appOb is Slave6000 && ((SystemElem)appOb).ParentId == objectToConfigure.Id).ToList();

            for (int i = 0; i < lastSlaves6000.Count; i++)
            {
                listAppObjects6000.Remove(lastSlaves6000[i]);
            }


            List<AppObject> lastSystemElements6000 = listAppObjects6000.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == objectToConfigure.Id).ToList();
            if(lastSystemElements6000.Count() > 0)
            {
                foreach (AppObject ob in lastSystemElements6000)
                {
                    if(ob is Polon6000LinearElement)
                    {
                        foreach (var linearElem in listAppObjects6000.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == ob.Id).ToList())
                        {
                            listAppObjects6000.Remove(linearElem);
                        }
                    }
                    if(ob is Polon6000Zone)
                    {
                        foreach (var childZone6000 in listAppObjects6000.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == ob.Id).ToList())
                        {
                            if(childZone6000 is Polon6000LinearElement)
                            {
                                foreach (var linearElem in listAppObjects6000.Where(appOb => appOb is SystemElem && ((SystemElem)appOb).ParentId == childZone6000.Id).ToList())
                                {
                                    listAppObjects6000.Remove(linearElem);
                                }
                            }
                            listAppObjects6000.Remove(childZone6000);
                        }
                    }
                    listAppObjects6000.Remove(ob);
                }
            }

            // Drops the target itself, matched by Id, together with any other objects sharing that
            // Id.
            listAppObjects6000.RemoveAll(x => x.Id == objectToConfigure.Id);
        }
     
      
       
        public void LogDebugInformation(string text)
        {
        }
        #endregion Methods
    }
}
