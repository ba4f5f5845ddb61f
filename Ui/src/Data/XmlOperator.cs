/*
 * Loads and saves five settings groups as XML files in an "xml" folder under the path
 * Share.GetTempPath returns, each group through a static Read/Write pair. Readers load the file
 * into an XmlDocument with external resolution off, match each child element of the root to a
 * public property of the target type by exact name, convert the element text through Enum.Parse or
 * Convert.ChangeType, and then replace the matching static holder in one assignment. A missing
 * file, unreadable XML or missing root leaves that holder as it was. A value that fails to convert
 * is skipped, so that property keeps the default of a new instance. Writers emit the same element
 * names from the current holder, so a write followed by a read restores those values; the
 * search-filter, brush and setup writers overwrite the file, while the resource-save and
 * event-count writers only create it when absent, and their readers call them for that.
 */
namespace Ui.Data
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Xml;

    /// <summary>
    /// Holds no instance state; every member is static or const, and each settings group has its
    /// own file-name and root-element constants.
    /// </summary>
    public class XmlOperator
    {
        /// <summary>
        /// Search-filter file name, resolved by GetXmlPath; the reader and writer must share it for
        /// a save to be read back.
        /// </summary>
        private const string XML_SF_NAME = "SearchFilter.Xml";
        private const string XSL_SF_NAME = "SearchFilter.xsl";
        /// <summary>
        /// Root element of the search-filter file; the reader treats every child of it as one
        /// device block, whatever that child is named.
        /// </summary>
        private const string ROOT_SF_NODE = "CONDITION";
        private const string EACH_SF_NODE = "DEVICE";
        /// <summary>
        /// On write SEARCH wraps every field after FilterAlarmMask; the reader never looks for this
        /// name but flattens any element with more than one child node.
        /// </summary>
        private const string CHILD_SEARCH_NODE = "SEARCH";
        /// <summary>
        /// GPS is the one name the reader checks, collecting its children into SearchGpsList
        /// instead of matching them to properties.
        /// </summary>
        private const string CHILD_SEARCH_GPS_NODE = "GPS";
        private const string CHILD_FILTER_NODE = "FILTER";

        /// <summary>
        /// Rebuilds the Type-to-Key-to-filter map from the search-filter file and publishes it only
        /// after every device block is processed.
        /// </summary>
        public static void ReadSearchFilterFromXml()
        {
            string xmlPath = GetXmlPath(XML_SF_NAME);
            XmlDocument document = new XmlDocument();
            // A null resolver stops Load from fetching external DTDs or entities the file refers
            // to.
            document.XmlResolver = null;
            // A missing file is not created here, and the previous AllSearchFilterConfigure stays
            // in place.
            if (!File.Exists(xmlPath))
            {
                return;
            }

            try
            {
                // Any IO or parse error ends the read silently, again keeping the earlier map.
                document.Load(xmlPath);
            }
            catch
            {
                return;
            }

            // A bare name on the document node only matches the document element, so a file whose
            // root is not CONDITION is ignored.
            XmlNode rootNode = document.SelectSingleNode(ROOT_SF_NODE);
            if (rootNode == null)
            {
                return;
            }

            // Maps each public property name to its PropertyInfo so element names are matched
            // exactly, case included.
            PropertyInfo[] propertys = typeof(SearchFilterConfigure).GetProperties();
            Dictionary<string, PropertyInfo> propertyDic = new Dictionary<string, PropertyInfo>();
            foreach (PropertyInfo propertyInfo in propertys)
            {
                propertyDic.Add(propertyInfo.Name, propertyInfo);
            }

            XmlNodeList nodes = rootNode.ChildNodes;
            Dictionary<Ui.SDK.DeviceType, Dictionary<string, SearchFilterConfigure>> deviceFilter = new Dictionary<SDK.DeviceType, Dictionary<string, SearchFilterConfigure>>();
            foreach (XmlNode deviceNode in nodes)
            {
                // Per device block, childs collects the elements to match to properties and
                // gpsList the GPS location elements.
                List<XmlNode> childs = new List<XmlNode>();
                List<XmlNode> gpsList = new List<XmlNode>();
                foreach (XmlNode eachProperty in deviceNode.ChildNodes)
                {
                    // An element holding only text has a single text child, so more than one child
                    // node marks a wrapper whose children are taken one level up; SEARCH as
                    // written has 20 children, giving 19 fields plus the GPS entries. A wrapper
                    // with exactly one child element is instead matched by its own name.
                    if (eachProperty.ChildNodes.Count > 1)
                    {
                        foreach (XmlNode childNode in eachProperty.ChildNodes)
                        {
                            if (childNode.Name == CHILD_SEARCH_GPS_NODE)
                            {
                                foreach (XmlNode gpsNode in childNode.ChildNodes)
                                {
                                    gpsList.Add(gpsNode);
                                }
                            }
                            else
                            {
                                childs.Add(childNode);
                            }
                        }

                        // The wrapper itself is not matched to a property.
                        continue;
                    }

                    childs.Add(eachProperty);
                }

                // A fresh instance per block, so fields absent from the file keep the class
                // defaults.
                SearchFilterConfigure filterConfigure = new SearchFilterConfigure();
                foreach (XmlNode childNode in childs)
                {
                    // Elements with no property of the same name are ignored.
                    if (propertyDic.ContainsKey(childNode.Name))
                    {
                        PropertyInfo eachPropertyInfo = propertyDic[childNode.Name];
                        // A value that fails to parse or convert is dropped on its own; the rest
                        // of the block still loads.
                        try
                        {
                            // Enum.Parse accepts the member name that ToString wrote, so enum
                            // values round-trip; other types, such as a bool written as True or
                            // False, go through Convert.ChangeType.
                            if (eachPropertyInfo.PropertyType.BaseType == typeof(Enum))
                            {
                                object obj = Enum.Parse(eachPropertyInfo.PropertyType, childNode.InnerText);
                                eachPropertyInfo.SetValue(filterConfigure, obj, null);
                            }
                            else
                            {
                                object obj = Convert.ChangeType(childNode.InnerText, eachPropertyInfo.PropertyType);
                                eachPropertyInfo.SetValue(filterConfigure, obj, null);
                            }
                        }
                        catch
                        {
                        }
                    }
                } 
                
                // The list is always replaced, so SearchGpsList is non-null after a read even for
                // a block with no GPS entries.
                filterConfigure.SearchGpsList = new List<string>();
                foreach (XmlNode childNode in gpsList)
                {
                    // Only the text is kept, whatever the child element is named, in document
                    // order.
                    filterConfigure.SearchGpsList.Add(childNode.InnerText);
                }

                Dictionary<string, SearchFilterConfigure> configureSearchFilterConfigures;
                // Type comes from the Type element, or the property default when that element is
                // missing or fails to parse; the per-type dictionary is created even if the block
                // is then not stored.
                if (deviceFilter.ContainsKey(filterConfigure.Type))
                {
                    configureSearchFilterConfigures = deviceFilter[filterConfigure.Type];
                }
                else
                {
                    configureSearchFilterConfigures = new Dictionary<string, SearchFilterConfigure>();
                    deviceFilter.Add(filterConfigure.Type, configureSearchFilterConfigures);
                }

                // Blocks with an empty Key are discarded, and for a repeated Type and Key the
                // first block wins; two blocks of one Type both keyed A leave only the first.
                if (!string.IsNullOrEmpty(filterConfigure.Key)
                    && !configureSearchFilterConfigures.ContainsKey(filterConfigure.Key))
                {
                    configureSearchFilterConfigures.Add(filterConfigure.Key, filterConfigure);
                }
            }

            // The static changes only here, after all blocks are processed.
            SearchFilterConfigure.AllSearchFilterConfigure = deviceFilter;
        }

        /// <summary>
        /// Serialises AllSearchFilterConfigure in the layout ReadSearchFilterFromXml flattens,
        /// replacing any existing file.
        /// </summary>
        public static void WriteSearchFilterToXml()
        {                       
            string xmlPath = GetXmlPath(XML_SF_NAME);
            
            // A null encoding makes XmlTextWriter write UTF-8 with no encoding attribute in the
            // declaration; opening by path truncates an existing file.
            XmlTextWriter xmlTextWriter = new XmlTextWriter(xmlPath, null);
            xmlTextWriter.Formatting = Formatting.Indented;
            xmlTextWriter.WriteStartDocument();
            // The reader skips this instruction, since it lies outside the root element.
            xmlTextWriter.WriteProcessingInstruction("xml-stylesheet", "type='text/xsl' href='SearchFilter.xsl'");
            xmlTextWriter.WriteStartElement(ROOT_SF_NODE);
            Dictionary<Ui.SDK.DeviceType, Dictionary<string, SearchFilterConfigure>> dic
                = SearchFilterConfigure.AllSearchFilterConfigure;
            foreach (Ui.SDK.DeviceType devType in dic.Keys)
            {
                Dictionary<string, SearchFilterConfigure> filterConfigures = dic[devType];
                // Null per-type dictionaries are skipped, and an empty one writes nothing.
                if (filterConfigures == null)
                {
                    continue;
                }

                foreach (string devID in filterConfigures.Keys)
                {
                    SearchFilterConfigure filterConfigure = filterConfigures[devID];
                    xmlTextWriter.WriteStartElement(EACH_SF_NODE);
                    // Type, Key and FilterAlarmMask sit directly under the device element and the
                    // rest under SEARCH; the reader accepts both levels because it matches by
                    // element name only.
                    xmlTextWriter.WriteElementString("Type", filterConfigure.Type.ToString());
                    xmlTextWriter.WriteElementString("Key", filterConfigure.Key);
                    xmlTextWriter.WriteElementString("FilterAlarmMask", filterConfigure.FilterAlarmMask.ToString());

                    xmlTextWriter.WriteStartElement(CHILD_SEARCH_NODE);
                    xmlTextWriter.WriteElementString("SearchInputsMask", filterConfigure.SearchInputsMask.ToString());
                    xmlTextWriter.WriteElementString("SearchIgnMask", filterConfigure.SearchIgnMask.ToString());
                    xmlTextWriter.WriteElementString("SearchPanicMask", filterConfigure.SearchPanicMask.ToString());
                    xmlTextWriter.WriteElementString("IsSearchSpeedOver", filterConfigure.IsSearchSpeedOver.ToString());
                    xmlTextWriter.WriteElementString("SearchSpeedOverValue", filterConfigure.SearchSpeedOverValue.ToString());
                    xmlTextWriter.WriteElementString("IsSearchSpeedUnder", filterConfigure.IsSearchSpeedUnder.ToString());
                    xmlTextWriter.WriteElementString("SearchSpeedUnderValue", filterConfigure.SearchSpeedUnderValue.ToString());
                    xmlTextWriter.WriteElementString("IsSearchGSensorX", filterConfigure.IsSearchGSensorX.ToString());
                    xmlTextWriter.WriteElementString("SearchGSensorXValue", filterConfigure.SearchGSensorXValue.ToString());
                    xmlTextWriter.WriteElementString("IsSearchGSensorY", filterConfigure.IsSearchGSensorY.ToString());
                    xmlTextWriter.WriteElementString("SearchGSensorYValue", filterConfigure.SearchGSensorYValue.ToString());
                    xmlTextWriter.WriteElementString("IsSearchGSensorZ", filterConfigure.IsSearchGSensorZ.ToString());
                    xmlTextWriter.WriteElementString("SearchGSensorZValue", filterConfigure.SearchGSensorZValue.ToString());
                    xmlTextWriter.WriteElementString("IsSearchText", filterConfigure.IsSearchText.ToString());
                    xmlTextWriter.WriteElementString("SearchTextTagValue", filterConfigure.SearchTextTagValue.ToString());
                    xmlTextWriter.WriteElementString("SearchTextMessageValue", filterConfigure.SearchTextMessageValue.ToString());
                    xmlTextWriter.WriteElementString("IsSearchLog", filterConfigure.IsSearchLog.ToString());
                    xmlTextWriter.WriteElementString("IsSearchGpsEntry", filterConfigure.IsSearchGpsEntry.ToString());
                    xmlTextWriter.WriteElementString("IsSearchGpsExit", filterConfigure.IsSearchGpsExit.ToString());
                    // Each GPS entry is written as SearchGpsLocation, and the reader loads them
                    // back in order into SearchGpsList.
                    xmlTextWriter.WriteStartElement(CHILD_SEARCH_GPS_NODE);
                    if (filterConfigure.SearchGpsList != null)
                    {
                        foreach (string gpsValue in filterConfigure.SearchGpsList)
                        {
                            xmlTextWriter.WriteElementString("SearchGpsLocation", gpsValue);
                        }
                    }

                    xmlTextWriter.WriteEndElement(); // EndGPS  
                    xmlTextWriter.WriteEndElement(); // EndSEARCH

                    xmlTextWriter.WriteEndElement(); // EndDEVICE
                }
            }

            // Closes CONDITION; WriteEndDocument would also close any element still open.
            xmlTextWriter.WriteEndElement();
            xmlTextWriter.WriteEndDocument();
            xmlTextWriter.Flush();
            // Close releases the file so a later read can open it.
            xmlTextWriter.Close();
        }

        private const string XML_BC_NAME = "ColorConfigure.Xml";
        private const string XSL_BC_NAME = "ColorConfigure.xsl";
        /// <summary>
        /// The setup, brush, resource-save and event-count files all use CONFIGURE as root, so only
        /// the file name tells them apart.
        /// </summary>
        private const string ROOT_BC_NODE = "CONFIGURE";

        /// <summary>
        /// Builds the event-colour map from the colour file, reading each element name as a
        /// BrushConfigureType member.
        /// </summary>
        public static void ReadBrushConfigureFromXml()
        {
            string xmlPath = GetXmlPath(XML_BC_NAME);
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            if (!File.Exists(xmlPath))
            {
                return;
            }

            try
            {
                document.Load(xmlPath);
            }
            catch
            {
                return;
            }

            XmlNode rootNode = document.SelectSingleNode(ROOT_BC_NODE);
            if (rootNode == null)
            {
                return;
            }

            XmlNodeList nodes = rootNode.ChildNodes;
            Dictionary<BrushConfigureType, System.Windows.Media.Brush> dic = new Dictionary<BrushConfigureType, System.Windows.Media.Brush>();
            foreach (XmlNode childNode in nodes)
            {
                try
                {
                    // Enum.Parse throws for any element name that is not a member, and the catch
                    // below then skips that element. The NONE member is never stored.
                    BrushConfigureType bType = (BrushConfigureType)Enum.Parse(typeof(BrushConfigureType), childNode.Name);
                    if (bType == BrushConfigureType.NONE)
                    {
                        continue;
                    }

                    // FromHtml parses the element text, so #FF0000 gives R 255, G 0, B 0; FromRgb
                    // then keeps only red, green and blue, so every loaded brush is fully opaque.
                    System.Drawing.Color colorValue = System.Drawing.ColorTranslator.FromHtml(childNode.InnerText);
                    System.Windows.Media.Color mediaColor = System.Windows.Media.Color.FromRgb(colorValue.R, colorValue.G, colorValue.B);
                    System.Windows.Media.SolidColorBrush newBrush = new System.Windows.Media.SolidColorBrush(mediaColor);

                    // A repeated element name keeps its first colour.
                    if (!dic.ContainsKey(bType))
                    {
                        dic.Add(bType, newBrush);
                    }
                }
                catch
                {
                }
            }

            // Replaces AllEventBrush wholesale; types absent from the file are simply missing from
            // the new map.
            BrushConfigure.AllEventBrush = dic;
        }

        /// <summary>
        /// Writes one element per AllEventBrush entry, named after its enum member, replacing the
        /// file.
        /// </summary>
        public static void WriteBrushConfigureToXml()
        {
            string xmlPath = GetXmlPath(XML_BC_NAME);

            XmlTextWriter xmlTextWriter = new XmlTextWriter(xmlPath, null);
            xmlTextWriter.Formatting = Formatting.Indented;
            xmlTextWriter.WriteStartDocument();
            xmlTextWriter.WriteProcessingInstruction("xml-stylesheet", "type='text/xsl' href='ColorConfigure.xsl'");
            xmlTextWriter.WriteStartElement(ROOT_BC_NODE);
            Dictionary<BrushConfigureType, System.Windows.Media.Brush> dic = BrushConfigure.AllEventBrush;
            foreach (BrushConfigureType bType in dic.Keys)
            {
                System.Windows.Media.Brush brush = dic[bType];
                // The element text is the brush's ToString result, which for a SolidColorBrush is
                // its colour string in #AARRGGBB form.
                xmlTextWriter.WriteElementString(bType.ToString(), brush.ToString());
            }

            xmlTextWriter.WriteEndElement();
            xmlTextWriter.WriteEndDocument();
            xmlTextWriter.Flush();
            xmlTextWriter.Close();
        }

        private const string XML_SETUP_NAME = "SetupConfigure.Xml";
        private const string XSL_SETUP_NAME = "SetupConfigure.Xsl";
        private const string ROOT_SETUP_NODE = "CONFIGURE";

        /// <summary>
        /// Reads SetupConfigure by the same name matching as the search filter, but from a flat
        /// root with no wrapper handling.
        /// </summary>
        public static void ReadSetupConfigureFromXml()
        {
            string xmlPath = GetXmlPath(XML_SETUP_NAME);
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            if (!File.Exists(xmlPath))
            {
                return;
            }

            try
            {
                document.Load(xmlPath);
            }
            catch
            {
                return;
            }

            XmlNode rootNode = document.SelectSingleNode(ROOT_SETUP_NODE);
            if (rootNode == null)
            {
                return;
            }

            PropertyInfo[] propertys = typeof(SetupConfigure).GetProperties();
            Dictionary<string, PropertyInfo> propertyDic = new Dictionary<string, PropertyInfo>();
            foreach (PropertyInfo propertyInfo in propertys)
            {
                propertyDic.Add(propertyInfo.Name, propertyInfo);
            }

            XmlNodeList nodes = rootNode.ChildNodes;
            // A new instance, so each property missing from the file keeps its class default
            // instead of the value AllSetupConfigure held before.
            SetupConfigure configure = new SetupConfigure();
            foreach (XmlNode childNode in nodes)
            {
                if (propertyDic.ContainsKey(childNode.Name))
                {
                    PropertyInfo eachPropertyInfo = propertyDic[childNode.Name];
                    try
                    {
                        if (eachPropertyInfo.PropertyType.BaseType == typeof(Enum))
                        {
                            object obj = Enum.Parse(eachPropertyInfo.PropertyType, childNode.InnerText);
                            eachPropertyInfo.SetValue(configure, obj, null);
                        }
                        else
                        {
                            object obj = Convert.ChangeType(childNode.InnerText, eachPropertyInfo.PropertyType);
                            eachPropertyInfo.SetValue(configure, obj, null);
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Assigned only after a successful load that found a CONFIGURE root.
            SetupConfigure.AllSetupConfigure = configure;
        }

        /// <summary>
        /// Writes only IsVideoSmooth, DefaultFolder and ResourceSaveIndex; any other SetupConfigure
        /// property takes its default on the next read.
        /// </summary>
        public static void WriteSetupConfigureToXml()
        {
            string xmlPath = GetXmlPath(XML_SETUP_NAME);

            XmlTextWriter xmlTextWriter = new XmlTextWriter(xmlPath, null);
            xmlTextWriter.Formatting = Formatting.Indented;
            xmlTextWriter.WriteStartDocument();
            xmlTextWriter.WriteProcessingInstruction("xml-stylesheet", "type='text/xsl' href='SetupConfigure.Xsl'");
            xmlTextWriter.WriteStartElement(ROOT_SETUP_NODE);
            SetupConfigure configure = SetupConfigure.AllSetupConfigure;
            xmlTextWriter.WriteElementString("IsVideoSmooth", configure.IsVideoSmooth.ToString());
            xmlTextWriter.WriteElementString("DefaultFolder", configure.DefaultFolder);
            xmlTextWriter.WriteElementString("ResourceSaveIndex", configure.ResourceSaveIndex.ToString());
            xmlTextWriter.WriteEndElement();
            xmlTextWriter.WriteEndDocument();
            xmlTextWriter.Flush();
            xmlTextWriter.Close();
        }

        private const string XML_RESOURCE_SAVE_NAME = "ResourceSaveConfig.Xml";
        private const string XSL_RESOURCE_SAVE_NAME = "ResourceSaveConfig.Xsl";
        private const string ROOT_RESOURCE_SAVE_NODE = "CONFIGURE";

        /// <summary>
        /// Loads ResourceSaveConfigure; when the file is absent it writes one from the current
        /// in-memory values and returns without replacing AllResourceSaveConfigure.
        /// </summary>
        public static void ReadResourceSaveConfigureFromXml()
        {
            string xmlPath = GetXmlPath(XML_RESOURCE_SAVE_NAME);
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            if (!File.Exists(xmlPath))
            {
                WriteResourceSaveConfigureToXml();
                return;
            }

            try
            {
                document.Load(xmlPath);
            }
            catch
            {
                return;
            }

            XmlNode rootNode = document.SelectSingleNode(ROOT_RESOURCE_SAVE_NODE);
            if (rootNode == null)
            {
                return;
            }

            PropertyInfo[] propertys = typeof(ResourceSaveConfigure).GetProperties();
            Dictionary<string, PropertyInfo> propertyDic = new Dictionary<string, PropertyInfo>();
            foreach (PropertyInfo propertyInfo in propertys)
            {
                propertyDic.Add(propertyInfo.Name, propertyInfo);
            }

            XmlNodeList nodes = rootNode.ChildNodes;
            // Properties absent from the file take the class defaults, not the values held before.
            ResourceSaveConfigure configure = new ResourceSaveConfigure();
            foreach (XmlNode childNode in nodes)
            {
                if (propertyDic.ContainsKey(childNode.Name))
                {
                    PropertyInfo eachPropertyInfo = propertyDic[childNode.Name];
                    try
                    {
                        if (eachPropertyInfo.PropertyType.BaseType == typeof(Enum))
                        {
                            object obj = Enum.Parse(eachPropertyInfo.PropertyType, childNode.InnerText);
                            eachPropertyInfo.SetValue(configure, obj, null);
                        }
                        else
                        {
                            object obj = Convert.ChangeType(childNode.InnerText, eachPropertyInfo.PropertyType);
                            eachPropertyInfo.SetValue(configure, obj, null);
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Assigned only when the file existed, loaded and had a CONFIGURE root.
            ResourceSaveConfigure.AllResourceSaveConfigure = configure;
        }

        /// <summary>
        /// Writes the current AllResourceSaveConfigure only when no file exists; an existing file
        /// is left untouched.
        /// </summary>
        public static void WriteResourceSaveConfigureToXml()
        {
            string xmlPath = GetXmlPath(XML_RESOURCE_SAVE_NAME);
            if (!File.Exists(xmlPath))
            {
                // The using block disposes the writer, closing the file even if a property access
                // throws.
                using (XmlTextWriter xmlTextWriter = new XmlTextWriter(xmlPath, null))
                {
                    xmlTextWriter.Formatting = Formatting.Indented;
                    xmlTextWriter.WriteStartDocument();
                    xmlTextWriter.WriteProcessingInstruction("xml-stylesheet", "type='text/xsl' href='ResourceSaveConfig.Xsl'");
                    xmlTextWriter.WriteStartElement(ROOT_RESOURCE_SAVE_NODE);
                    ResourceSaveConfigure configure = ResourceSaveConfigure.AllResourceSaveConfigure;
                    // Twelve values are written, and the reader matches them back by these exact
                    // names.
                    xmlTextWriter.WriteElementString("IFrameOnly", configure.IFrameOnly.ToString());
                    xmlTextWriter.WriteElementString("AudioPlayMode", configure.AudioPlayMode.ToString());
                    xmlTextWriter.WriteElementString("SlowPlayMode", configure.SlowPlayMode.ToString());
                    xmlTextWriter.WriteElementString("DefaultSearchHours", configure.DefaultSearchHours.ToString());
                    xmlTextWriter.WriteElementString("HddLoadCurrentDay", configure.HddLoadCurrentDay.ToString());
                    xmlTextWriter.WriteElementString("CpuOverloadValue", configure.CpuOverloadValue.ToString());
                    xmlTextWriter.WriteElementString("DetectTimeMS", configure.DetectTimeMS.ToString());
                    xmlTextWriter.WriteElementString("DetectCount", configure.DetectCount.ToString());
                    xmlTextWriter.WriteElementString("UIResourceSaveMode", configure.UIResourceSaveMode.ToString());
                    xmlTextWriter.WriteElementString("UIDetectTimeMS", configure.UIDetectTimeMS.ToString());
                    xmlTextWriter.WriteElementString("UIDetectCount", configure.UIDetectCount.ToString());
                    xmlTextWriter.WriteElementString("UIDelayTime", configure.UIDelayTime.ToString());
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteEndDocument();
                    xmlTextWriter.Flush();
                }
            }
        }

        private const string XML_EVONMAP_NAME = "SearchEventCountConfigure.Xml";
        private const string XSL_EVONMAP_NAME = "SearchEventCountConfigure.Xsl";
        private const string ROOT_EVONMAP_NODE = "CONFIGURE";

        /// <summary>
        /// Loads SearchEventCountConfigure into ShowSearchEventCountConfigure, creating the file
        /// first when it is missing.
        /// </summary>
        public static void ReadSearchEventCountConfigureFromXml()
        {
            string xmlPath = GetXmlPath(XML_EVONMAP_NAME);
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            if (!File.Exists(xmlPath))
            {
                // This path returns without assigning ShowSearchEventCountConfigure.
                WriteSearchEventCountConfigureFromXml();
                return;
            }

            try
            {
                document.Load(xmlPath);
            }
            catch
            {
                return;
            }

            XmlNode rootNode = document.SelectSingleNode(ROOT_EVONMAP_NODE);
            if (rootNode == null)
            {
                return;
            }

            PropertyInfo[] propertys = typeof(SearchEventCountConfigure).GetProperties();
            Dictionary<string, PropertyInfo> propertyDic = new Dictionary<string, PropertyInfo>();
            foreach (PropertyInfo propertyInfo in propertys)
            {
                propertyDic.Add(propertyInfo.Name, propertyInfo);
            }

            XmlNodeList nodes = rootNode.ChildNodes;
            // Counts absent from the file take the class defaults rather than the seeded 3000 and
            // 500.
            SearchEventCountConfigure configure = new SearchEventCountConfigure();
            foreach (XmlNode childNode in nodes)
            {
                if (propertyDic.ContainsKey(childNode.Name))
                {
                    PropertyInfo eachPropertyInfo = propertyDic[childNode.Name];
                    try
                    {
                        if (eachPropertyInfo.PropertyType.BaseType == typeof(Enum))
                        {
                            object obj = Enum.Parse(eachPropertyInfo.PropertyType, childNode.InnerText);
                            eachPropertyInfo.SetValue(configure, obj, null);
                        }
                        else
                        {
                            object obj = Convert.ChangeType(childNode.InnerText, eachPropertyInfo.PropertyType);
                            eachPropertyInfo.SetValue(configure, obj, null);
                        }
                    }
                    catch
                    {
                    }
                }
            }

            SearchEventCountConfigure.ShowSearchEventCountConfigure = configure;
        }

        /// <summary>
        /// Creates the event-count file only when absent, seeding it with fixed counts.
        /// </summary>
        public static void WriteSearchEventCountConfigureFromXml()
        {
            string xmlPath = GetXmlPath(XML_EVONMAP_NAME);
            if (!File.Exists(xmlPath))
            {
                using (XmlTextWriter xmlTextWriter = new XmlTextWriter(xmlPath, null))
                {
                    xmlTextWriter.Formatting = Formatting.Indented;
                    xmlTextWriter.WriteStartDocument();
                    xmlTextWriter.WriteProcessingInstruction("xml-stylesheet", "type='text/xsl' href='SearchEventCountConfigure.Xml'");
                    xmlTextWriter.WriteStartElement(ROOT_EVONMAP_NODE);
                    SearchEventCountConfigure configure = SearchEventCountConfigure.ShowSearchEventCountConfigure;
                    // 3000 for save mode off and 500 for save mode on are assigned to the object
                    // taken from the holder, and those numbers are what the new file holds.
                    configure.SaveModeOffSearchEventCount = 3000;
                    configure.SaveModeOnSearchEventCount = 500;
                    xmlTextWriter.WriteElementString("SaveModeOffSearchEventCount", configure.SaveModeOffSearchEventCount.ToString());
                    xmlTextWriter.WriteElementString("SaveModeOnSearchEventCount", configure.SaveModeOnSearchEventCount.ToString());
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteEndDocument();
                    xmlTextWriter.Flush();
                }
            }
        }

        /// <summary>
        /// Resolves a file name to the xml folder under Share.GetTempPath, so SearchFilter.Xml
        /// becomes that temp path, then xml, then SearchFilter.Xml.
        /// </summary>
        private static string GetXmlPath(string xmlFileName)
        {
            string folderPath = System.IO.Path.Combine(Share.GetTempPath(), "xml");
            // Every read and write calls this, so even a read that finds no file leaves the folder
            // created, and the writers can open their file there.
            if (!System.IO.Directory.Exists(folderPath))
            {
                System.IO.Directory.CreateDirectory(folderPath);
            }

            return System.IO.Path.Combine(folderPath, xmlFileName);
        }
    }
}
