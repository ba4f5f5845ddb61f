/*
 * Turns a playback search's raw events into the time segments used on the player slider, and
 * handles slider drags and clicks during playback. ResetSearchEventList groups events by fragment
 * ID. For each fragment, CategorySegmentAlarmEventList clamps the events and splits them into
 * merged type-29 spans and alarm events, UnionAlarmEventOverlay merges overlapping alarms into
 * alarm segments, GetNormalSegments subtracts those from the spans, and ResetSearchMetaList
 * attaches meta events to the segment covering their start. Each stage uses a bool-keyed
 * dictionary: true holds segment data, false holds alarm data, and IsInSegmentRange expects that
 * shape in PlayerSlider.Tag. The playback handlers lock navigation controls while video plays and
 * pause the video-time callback around slider seeks.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Forms.PropertyGridInternal;
using System.Windows.Interop;
using System.Windows.Resources;
using System.Windows.Shell;
using System.Windows.Threading;
using UiToolkit.Controls;
using UiToolkit.Windows;
using Ui.Properties;
using Ui.SDK;
using Ui.Data;
using Microsoft.Windows.Controls;


#endregion

namespace Ui
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : UiToolkit.Windows.GlassWindow
    {
        #region -Event List Method-
        /// <summary>
        /// Runs the whole segment pipeline once per fragment ID and concatenates the results. The
        /// returned dictionary always has both keys: true maps to a List&lt;NORMAL_SEGMENT&gt; and
        /// false to a List&lt;ALARM_SEGMENT&gt;, either possibly empty. Results are appended in the
        /// order fragments were first seen in eventList, so segments from different fragments are
        /// not interleaved by time. metaList may be null, and is created here when panic events
        /// have to be added to it.
        /// </summary>
        private Dictionary<bool, object> ResetSearchEventList(bool containSegment, List<EVENT_T_P2> eventList, List<EVENT_T_P2> metaList, int nSearchStartTime, int nSearchEndTime, bool readPanicFromAlarmList)
        {
            // Buckets events by uiFragID, keeping their input order inside each bucket, so that
            // every later stage works on one fragment at a time.
            Dictionary<uint, List<EVENT_T_P2>> fragEventDictionary = new Dictionary<uint, List<EVENT_T_P2>>();
            List<EVENT_T_P2> tmpPresetTimesList = new List<EVENT_T_P2>();

            foreach (var evt in eventList)
            {
                if (fragEventDictionary.ContainsKey(evt.uiFragID))
                {
                    fragEventDictionary[evt.uiFragID].Add(evt);
                }
                else
                {
                    var eventList2 = new List<EVENT_T_P2>(); 
                    eventList2.Add(evt);
                    fragEventDictionary.Add(evt.uiFragID, eventList2);
                }
                // Every event whose type is not 29 is also gathered here, across all fragments, so
                // it can be handed to fragments that hold only type-29 events.
                if (evt.uiEventType != 29)
                {
                    tmpPresetTimesList.Add(evt);
                }
            }

            foreach (var key in fragEventDictionary.Keys)
            {
                // A fragment whose bucket holds only type-29 events gets a copy of every
                // non-type-29 event collected above, with uiFragID rewritten to this fragment's
                // key. For example, if fragment 1 has only type-29 events and fragment 2 has two
                // type-4 events, fragment 1's bucket gains those two events tagged with ID 1.
                var isContainsPresetTimesList = fragEventDictionary[key].TrueForAll(evt => evt.uiEventType == 29);
                if (isContainsPresetTimesList)
                {
                    var tmpPresetEventList = new List<EVENT_T_P2>();
                    tmpPresetTimesList.ForEach(evt => { evt.uiFragID = key; tmpPresetEventList.Add(evt); });
                    fragEventDictionary[key].AddRange(tmpPresetEventList);
                }
            }

            Dictionary<uint, Dictionary<bool, object>> fragEventSegmentAlarmResultDictionary = new Dictionary<uint, Dictionary<bool, object>>();
            Dictionary<bool, object> resultDictionary = new Dictionary<bool, object>();
            foreach (var key in fragEventDictionary.Keys)
            {
                // The parameter is reused to hold the current fragment's bucket. From here on, the
                // caller's original list is no longer referenced.
                eventList = fragEventDictionary[key];
                var procEventDictionary = CategorySegmentAlarmEventList(containSegment, eventList, nSearchStartTime, nSearchEndTime);

                // Either key can be absent when the fragment's bucket is empty. A null list is
                // passed on, and both UnionAlarmEventOverlay and GetNormalSegments treat null as
                // empty.
                List<EVENT_T_P2> segmentEventList = procEventDictionary.ContainsKey(true) ? procEventDictionary[true] : null;
                List<EVENT_T_P2> alarmEventList = procEventDictionary.ContainsKey(false) ? procEventDictionary[false] : null;

                List<EVENT_T_P2> panicList = null;
                var alarmSegmentList = UnionAlarmEventOverlay(alarmEventList, readPanicFromAlarmList, out panicList);
                // When requested, type-4 events pulled out of the alarms are added to metaList.
                // Because metaList is shared across the loop, a later fragment also sees panic
                // events appended while processing earlier fragments.
                if (readPanicFromAlarmList && panicList != null && panicList.Count > 0)
                {
                    if (metaList == null)
                    {
                        metaList = new List<EVENT_T_P2>();
                    }
                    metaList.AddRange(panicList);
                }
                // Normal segments are what remains of the type-29 spans after every alarm segment
                // (including its pre-alarm lead-in) has been cut out of them.
                var normalSegmentList = GetNormalSegments(segmentEventList, alarmSegmentList);
                var procMetaSegmentAlarmDictionary = ResetSearchMetaList(alarmSegmentList, normalSegmentList, metaList, nSearchStartTime, nSearchEndTime); 
                // The dictionary keys come from fragEventDictionary, so each fragment appears once
                // and this check never skips one.
                if (!fragEventSegmentAlarmResultDictionary.ContainsKey(key))
                {
                    fragEventSegmentAlarmResultDictionary.Add(key, procMetaSegmentAlarmDictionary);
                }
            }

            var searchNormalSegmentList = new List<NORMAL_SEGMENT>();
            var searchAlarmSegmentList = new List<ALARM_SEGMENT>();

            foreach (var fragId in fragEventSegmentAlarmResultDictionary.Keys)
            {
                var tmpResultDictionary = fragEventSegmentAlarmResultDictionary[fragId];
                // The as-casts give null if a stage returned some other type, and the null checks
                // below then skip that part instead of throwing.
                var procNormalSegmentList = tmpResultDictionary[true] as List<NORMAL_SEGMENT>;
                var procAlarmSegmentList = tmpResultDictionary[false] as List<ALARM_SEGMENT>;
                if (procNormalSegmentList != null)
                {
                    searchNormalSegmentList.AddRange(procNormalSegmentList);
                }
                if (procAlarmSegmentList != null)
                {
                    searchAlarmSegmentList.AddRange(procAlarmSegmentList);
                }
            }

            resultDictionary.Add(true, searchNormalSegmentList);
            resultDictionary.Add(false, searchAlarmSegmentList);

            return resultDictionary;
        }

        /// <summary>
        /// Splits one fragment's events into type-29 spans and alarm events. The result is empty
        /// when the input is null or empty. Otherwise the true key is always present, holding the
        /// type-29 spans merged in start order. The false key holds the alarm events, clipped to
        /// those spans when containSegment is true and passed through in start order otherwise.
        /// </summary>
        private Dictionary<bool, List<EVENT_T_P2>> CategorySegmentAlarmEventList(bool containSegment, List<EVENT_T_P2> eventList, int nSearchStartTime, int nSearchEndTime)
        {
            int nEventCount = eventList == null ? 0 : eventList.Count;
            Dictionary<bool, List<EVENT_T_P2>> resultDictionary = new Dictionary<bool, List<EVENT_T_P2>>();
            if (nEventCount <= 0)
            {
                return resultDictionary;
            }

            SortedList<int, EVENT_T_P2> presetTimesEventList = new SortedList<int, EVENT_T_P2>(); 
            SortedList<int, List<EVENT_T_P2>> alarmEventList = new SortedList<int, List<EVENT_T_P2>>();

            for (int i = 0; i < nEventCount; i++)
            {
                var evt = eventList[i];
                // Clamps each event to the search window before grouping, so spans and clipped
                // alarms never extend outside [nSearchStartTime, nSearchEndTime]. For example,
                // with a window of 1000–2000, an event at 900–1100 becomes 1000–1100.
                if (evt.nStartTime < nSearchStartTime)
                {
                    evt.nStartTime = nSearchStartTime;
                }
                if (evt.nEndTime > nSearchEndTime)
                {
                    evt.nEndTime = nSearchEndTime;
                }
                if (evt.uiEventType == 29)
                {
                    // Type-29 events with the same start are collapsed into one entry with the
                    // larger end time. The later event's fragment ID is kept.
                    if (presetTimesEventList.ContainsKey(evt.nStartTime))
                    {
                        var fatherEvt = presetTimesEventList[evt.nStartTime];
                        fatherEvt.nEndTime = Math.Max(fatherEvt.nEndTime, evt.nEndTime);
                        fatherEvt.uiFragID = evt.uiFragID;
                        presetTimesEventList[evt.nStartTime] = fatherEvt;
                    }
                    else
                    {
                        presetTimesEventList.Add(evt.nStartTime, evt);
                    }
                }
                else
                {
                    // Alarm events are grouped by start time rather than collapsed, so
                    // simultaneous alarms are all kept.
                    if (alarmEventList.ContainsKey(evt.nStartTime))
                    {
                        alarmEventList[evt.nStartTime].Add(evt);
                    }
                    else
                    {
                        List<EVENT_T_P2> _alarmEventList = new List<EVENT_T_P2>();
                        _alarmEventList.Add(evt);
                        alarmEventList.Add(evt.nStartTime, _alarmEventList);
                    }
                }
            }

            List<EVENT_T_P2> segmentEventList = new List<EVENT_T_P2>();
            // Merges the start-sorted type-29 entries into disjoint spans. A new span begins only
            // when an entry starts after the last span's end, so touching spans join. For example,
            // 10–20, 20–30 and 35–40 give 10–30 and 35–40.
            foreach (EVENT_T_P2 evt in presetTimesEventList.Values)
            {
                int index = segmentEventList.Count;
                if (index == 0)
                {
                    // A fresh event is built holding only start, end and fragment ID, so the span
                    // carries no other fields from the source event.
                    EVENT_T_P2 newEvt = new EVENT_T_P2(); 
                    newEvt.nStartTime = evt.nStartTime;
                    newEvt.nEndTime = evt.nEndTime;
                    newEvt.uiFragID = evt.uiFragID;
                    segmentEventList.Add(newEvt);
                    continue;
                }

                EVENT_T_P2 lastEvt = segmentEventList[index - 1];

                if (evt.nStartTime > lastEvt.nEndTime ||
                    evt.nEndTime < lastEvt.nStartTime)
                {
                    EVENT_T_P2 newEvt = new EVENT_T_P2();
                    newEvt.nStartTime = evt.nStartTime;
                    newEvt.nEndTime = evt.nEndTime;
                    newEvt.uiFragID = evt.uiFragID;
                    segmentEventList.Add(newEvt);
                    continue;
                }

                lastEvt.nStartTime = Math.Min(lastEvt.nStartTime, evt.nStartTime);
                lastEvt.nEndTime = Math.Max(lastEvt.nEndTime, evt.nEndTime);
                lastEvt.uiFragID = evt.uiFragID;
                segmentEventList[index - 1] = lastEvt;
            }

            resultDictionary.Add(true, segmentEventList);
            // In this mode, each alarm is cut to every span it overlaps, and a separate clipped
            // event is produced per span.
            if (containSegment)
            {
                List<EVENT_T_P2> combinationEventList = new List<EVENT_T_P2>();
                foreach (var _alarmEventList in alarmEventList.Values)
                {
                    foreach (var alarmEvt in _alarmEventList)
                    {
                        foreach (EVENT_T_P2 evt in segmentEventList)
                        {
                            // The spans are in ascending start order, so once the alarm ends
                            // before a span starts, no later span can overlap it.
                            if (alarmEvt.nEndTime < evt.nStartTime)
                            {
                                break;
                            }

                            // A span is matched when the alarm's start or the alarm's end lies
                            // inside it, both ends inclusive.
                            if ((alarmEvt.nStartTime >= evt.nStartTime && alarmEvt.nStartTime <= evt.nEndTime) ||
                                (alarmEvt.nEndTime >= evt.nStartTime && alarmEvt.nEndTime <= evt.nEndTime))
                            {
                                EVENT_T_P2 newEvt = new EVENT_T_P2();
                                newEvt.uiEventID = alarmEvt.uiEventID;
                                newEvt.uiEventType = alarmEvt.uiEventType;
                                newEvt.uiExt = alarmEvt.uiExt;
                                newEvt.uiBlockID = alarmEvt.uiBlockID;
                                // The clipped event covers only the intersection. For example,
                                // alarm 50–80 against span 60–100 yields 60–80.
                                newEvt.nStartTime = Math.Max(alarmEvt.nStartTime, evt.nStartTime);
                                newEvt.nEndTime = Math.Min(alarmEvt.nEndTime, evt.nEndTime);
                                newEvt.uiFragID = alarmEvt.uiFragID;

                                //The length of segment is less than the length of pre-event alarm.

                                if ((alarmEvt.nStartTime - evt.nStartTime) <= alarmEvt.nPreAlarm)
                                {
                                    // The pre-alarm lead-in is limited to the time between the
                                    // span start and the alarm's original start, never negative.
                                    // For example, with a span starting at 100 and nPreAlarm 10:
                                    // an alarm starting at 105 gets 5, one at 130 keeps 10, and
                                    // one at 95 gets max(0, −5) = 0.
                                    newEvt.nPreAlarm = Math.Max(0, alarmEvt.nStartTime - evt.nStartTime);
                                }
                                else
                                {
                                    newEvt.nPreAlarm = alarmEvt.nPreAlarm;
                                }
                                newEvt.szEventMsg = alarmEvt.szEventMsg;
                                // Zero-length results are kept. Only an inverted interval is
                                // dropped.
                                if (newEvt.nEndTime >= newEvt.nStartTime)
                                {
                                    combinationEventList.Add(newEvt);
                                }
                            }
                        }
                    }
                }
                resultDictionary.Add(false, combinationEventList);
            }
            else
            {
                // Without segment clipping, alarm events are passed through unchanged, ordered by
                // their clamped start time.
                List<EVENT_T_P2> combinationEventList = new List<EVENT_T_P2>();
                foreach (var _alarmEventList in alarmEventList.Values)
                {
                    combinationEventList.AddRange(_alarmEventList);
                }
                resultDictionary.Add(false, combinationEventList);
            }
            return resultDictionary;
        }

        /// <summary>
        /// Merges alarm events into ALARM_SEGMENTs whose span includes each event's pre-alarm
        /// lead-in. Each segment's ConAlarmList lists its member events in merge order. panicList
        /// is always assigned a non-null list, which is filled with type-4 events only when
        /// readPanicFromAlarmList is true. A null or empty input gives an empty segment list.
        /// </summary>
        private List<ALARM_SEGMENT> UnionAlarmEventOverlay(List<EVENT_T_P2> alarmEventList, bool readPanicFromAlarmList, out List<EVENT_T_P2> panicList)
        {
            panicList = new List<EVENT_T_P2>();
            List<ALARM_SEGMENT> alarmSegmentList = new List<ALARM_SEGMENT>();
            if (alarmEventList == null || alarmEventList.Count <= 0)
            {
                return alarmSegmentList;
            }

            SortedList<int, List<EVENT_T_P2>> alarmEventDictionary = new SortedList<int, List<EVENT_T_P2>>();

            foreach (var evt in alarmEventList)
            {
                // The sort key is the lead-in start (start minus pre-alarm), the same point used
                // for the segment start below. This makes the single forward merge pass see events
                // in the order their spans begin.
                int nStartTime = evt.nStartTime - evt.nPreAlarm;
                if (alarmEventDictionary.ContainsKey(nStartTime))
                {
                    alarmEventDictionary[nStartTime].Add(evt);
                }
                else
                {
                    var eventList = new List<EVENT_T_P2>();
                    eventList.Add(evt);
                    alarmEventDictionary.Add(nStartTime, eventList);
                }
                if (readPanicFromAlarmList)
                {
                    if (evt.uiEventType == 4)
                    {
                        panicList.Add(evt);
                    }
                }
            }

            List<EVENT_T_P2> tmpAlarmEventList = new List<EVENT_T_P2>();
            foreach (var alarmOrderedEventList in alarmEventDictionary.Values)
            {
                tmpAlarmEventList.AddRange(alarmOrderedEventList);
            }


            foreach (var evt in tmpAlarmEventList)
            {
                int index = alarmSegmentList.Count;
                // The segment span runs from nPreAlarm seconds before the event start to the event
                // end.
                DateTime eventStartTime = Share.ConvertToDateTime(evt.nStartTime).AddSeconds(-evt.nPreAlarm);
                DateTime eventEndTime = Share.ConvertToDateTime(evt.nEndTime);

                if (index == 0)
                {
                    ALARM_SEGMENT alarmSegment = new ALARM_SEGMENT();
                    alarmSegment.ConAlarmList = new List<EVENT_T_P2>();
                    alarmSegment.StartTime = eventStartTime;
                    alarmSegment.EndTime = eventEndTime;
                    alarmSegment.uiFragID = evt.uiFragID;
                    alarmSegment.ConAlarmList.Add(evt);
                    alarmSegmentList.Add(alarmSegment);
                    continue;
                }

                ALARM_SEGMENT latestAlarmSegment = alarmSegmentList[index - 1];

                // A new segment starts only when this event begins after the current segment ends.
                // Touching or overlapping spans merge. For example, 10:00:00–10:02:00 followed by
                // 10:02:00–10:03:00 becomes a single segment 10:00:00–10:03:00.
                if (eventStartTime > latestAlarmSegment.EndTime ||
                    eventEndTime < latestAlarmSegment.StartTime)
                {
                    ALARM_SEGMENT alarmSegment = new ALARM_SEGMENT();
                    alarmSegment.ConAlarmList = new List<EVENT_T_P2>();
                    alarmSegment.StartTime = eventStartTime;
                    alarmSegment.EndTime = eventEndTime;
                    alarmSegment.uiFragID = evt.uiFragID;
                    alarmSegment.ConAlarmList.Add(evt);
                    alarmSegmentList.Add(alarmSegment);
                    continue;
                }

                // Widens the current segment to cover the event. The segment takes the fragment ID
                // of the most recently merged event.
                if (eventStartTime < latestAlarmSegment.StartTime)
                {
                    latestAlarmSegment.StartTime = eventStartTime;
                }
                if (eventEndTime > latestAlarmSegment.EndTime)
                {
                    latestAlarmSegment.EndTime = eventEndTime;
                }
                latestAlarmSegment.uiFragID = evt.uiFragID;
                latestAlarmSegment.ConAlarmList.Add(evt);
                alarmSegmentList[index - 1] = latestAlarmSegment;
            }

            return alarmSegmentList;
        }

        /// <summary>
        /// Converts the merged type-29 spans to NORMAL_SEGMENTs, then subtracts each alarm segment
        /// in turn. Each pass rebuilds the whole list from the previous pass's output. With no
        /// spans, the result is empty whatever alarms exist.
        /// </summary>
        private List<NORMAL_SEGMENT> GetNormalSegments(List<EVENT_T_P2> segmentEventList, List<ALARM_SEGMENT> alarmSegmentList)
        {
            List<NORMAL_SEGMENT> normalSegmentList = new List<NORMAL_SEGMENT>();
            if (segmentEventList == null || segmentEventList.Count <= 0)
            {
                return normalSegmentList;
            }

            foreach (EVENT_T_P2 evt in segmentEventList)
            {
                NORMAL_SEGMENT normalSegment = new NORMAL_SEGMENT();
                normalSegment.StartTime = Share.ConvertToDateTime(evt.nStartTime);
                normalSegment.EndTime = Share.ConvertToDateTime(evt.nEndTime);
                normalSegment.uiFragID = evt.uiFragID;
                normalSegmentList.Add(normalSegment);
            }

            // Each alarm is removed from every current normal segment. One alarm can trim several
            // segments, and one segment can be trimmed by several alarms across passes.
            foreach (ALARM_SEGMENT alarmSegment in alarmSegmentList)
            {
                int rSegmentCount = normalSegmentList.Count;
                List<NORMAL_SEGMENT> procNormalSegmentList = new List<NORMAL_SEGMENT>();
                for (int r = 0; r < rSegmentCount; r++)
                {
                    NORMAL_SEGMENT rSegment = normalSegmentList[r];
                    NORMAL_SEGMENT curNormalSegment = new NORMAL_SEGMENT();
                    // No overlap, including an alarm that only touches the segment's edge, leaves
                    // the segment whole.
                    if (alarmSegment.EndTime <= rSegment.StartTime ||
                        alarmSegment.StartTime >= rSegment.EndTime)
                    {
                        curNormalSegment.StartTime = rSegment.StartTime;
                        curNormalSegment.EndTime = rSegment.EndTime;
                        curNormalSegment.uiFragID = rSegment.uiFragID;
                        procNormalSegmentList.Add(curNormalSegment);
                        continue;
                    }

                    // An alarm strictly inside the segment splits it in two. For example, a
                    // segment 10:00–10:10 minus an alarm 10:03–10:05 leaves 10:00–10:03 and
                    // 10:05–10:10. The first piece takes the alarm's fragment ID.
                    if (((alarmSegment.StartTime > rSegment.StartTime) &&
                         (alarmSegment.StartTime < rSegment.EndTime)) &&
                        ((alarmSegment.EndTime > rSegment.StartTime) &&
                         (alarmSegment.EndTime < rSegment.EndTime)))
                    {
                        curNormalSegment.StartTime = rSegment.StartTime;
                        curNormalSegment.EndTime = alarmSegment.StartTime;
                        curNormalSegment.uiFragID = alarmSegment.uiFragID;
                        procNormalSegmentList.Add(curNormalSegment);

                        curNormalSegment = new NORMAL_SEGMENT();
                        curNormalSegment.StartTime = alarmSegment.EndTime;
                        curNormalSegment.EndTime = rSegment.EndTime;
                        curNormalSegment.uiFragID = rSegment.uiFragID;
                        procNormalSegmentList.Add(curNormalSegment);
                        continue;
                    }

                    // When the alarm starts at or before the segment's start, only the tail after the alarm
                    // remains. If the alarm reaches the segment's end or beyond, nothing remains.
                    if (alarmSegment.StartTime <= rSegment.StartTime)
                    {
                        if (alarmSegment.EndTime < rSegment.EndTime)
                        {
                            curNormalSegment.StartTime = alarmSegment.EndTime;
                            curNormalSegment.EndTime = rSegment.EndTime;
                            curNormalSegment.uiFragID = rSegment.uiFragID;
                            procNormalSegmentList.Add(curNormalSegment);
                        }
                        continue;
                    }


                    // When the alarm ends at or after the segment's end, only the head before the alarm
                    // remains.
                    if (alarmSegment.EndTime >= rSegment.EndTime)
                    {
                        if (alarmSegment.StartTime > rSegment.StartTime)
                        {
                            curNormalSegment.StartTime = rSegment.StartTime;
                            curNormalSegment.EndTime = alarmSegment.StartTime;
                            curNormalSegment.uiFragID = alarmSegment.uiFragID;
                            procNormalSegmentList.Add(curNormalSegment);
                        }
                    }

                }

                // Replaces the list contents in place with this pass's output. The next alarm is
                // then subtracted from the already-trimmed segments.
                normalSegmentList.Clear();
                normalSegmentList.AddRange(procNormalSegmentList);
            }

            return normalSegmentList;
        }

        /// <summary>
        /// Attaches meta events to segments. Each distinct start time goes to the first alarm
        /// segment whose inclusive span covers it, otherwise to the first covering normal segment,
        /// otherwise nowhere. Both segment lists are assumed to be in ascending start order. With
        /// null or empty meta input, the segment lists are returned as they came in.
        /// </summary>
        private Dictionary<bool, object> ResetSearchMetaList(List<ALARM_SEGMENT> alarmSegmentList, List<NORMAL_SEGMENT> normalSegmentList, List<EVENT_T_P2> metaEventList, int nSearchStartTime, int nSearchEndTime)
        {
            Dictionary<bool, object> resultDictionary = new Dictionary<bool, object>();
            if (metaEventList == null || metaEventList.Count <= 0)
            {
                resultDictionary.Add(true, normalSegmentList);
                resultDictionary.Add(false, alarmSegmentList);
                return resultDictionary;
            }

            /* Retrieve all data in accordance with the same start times. */
            SortedList<DateTime, List<EVENT_T_P2>> completeMetaEventList = new SortedList<DateTime, List<EVENT_T_P2>>();
            foreach (EVENT_T_P2 evt in metaEventList)
            {
                
                // Meta events outside the search window are dropped, using their raw start times.
                if (evt.nStartTime >= nSearchStartTime && evt.nStartTime <= nSearchEndTime)
                {
                    DateTime startTime = Share.ConvertToDateTime(evt.nStartTime);
                    if (completeMetaEventList.ContainsKey(startTime))
                    {
                        completeMetaEventList[startTime].Add(evt);
                    }
                    else
                    {
                       List<EVENT_T_P2> evtItemList = new List<EVENT_T_P2>();
                       evtItemList.Add(evt);
                       completeMetaEventList.Add(startTime, evtItemList);
                    }
                }
            }

            // The counts are taken once. They stay valid because each update below removes and
            // inserts at the same index.
            int alarmSegmentCount = alarmSegmentList == null ? 0 : alarmSegmentList.Count;
            int normalSegmentCount = normalSegmentList == null ? 0 : normalSegmentList.Count;
            foreach (var startTime in completeMetaEventList.Keys)
            {
                List<EVENT_T_P2> presentEventList = completeMetaEventList[startTime];
                if (presentEventList == null || presentEventList.Count == 0) continue;

                bool processPanic = false;
                if (alarmSegmentCount > 0)
                {
                    var lastAlarmSegment = alarmSegmentList[alarmSegmentCount - 1];
                    // Skips the scan when this start time falls after the last alarm segment's
                    // end. With sorted segments, no alarm segment could then contain it.
                    if (startTime <= lastAlarmSegment.EndTime)
                    {
                        for (int i = 0; i < alarmSegmentCount; i++)
                        {
                            ALARM_SEGMENT alarmSegment = alarmSegmentList[i];
                            // Sorted order means every later segment starts even later, so the
                            // scan can stop here.
                            if (startTime < alarmSegment.StartTime)
                            {
                                break;
                            }
                            if (startTime <= alarmSegment.EndTime)
                            {
                                processPanic = true;
                                // The segment is removed, given its meta events, and inserted
                                // again at the same index, so its position in the list is
                                // unchanged.
                                alarmSegmentList.RemoveAt(i);
                                if (alarmSegment.ConMetaList == null)
                                {
                                    alarmSegment.ConMetaList = new List<EVENT_T_P2>();
                                }
                                alarmSegment.ConMetaList.AddRange(presentEventList);
                                alarmSegmentList.Insert(i, alarmSegment);
                                break;
                            }
                        }                  
                    }
                }
                // Meta events already taken by an alarm segment are not also attached to a normal
                // segment.
                if (!processPanic && normalSegmentCount > 0)
                {
                    var lastNormalSegment = normalSegmentList[normalSegmentCount - 1];
                    if (startTime <= lastNormalSegment.EndTime)
                    {
                        for (int i = 0; i < normalSegmentCount; i++)
                        {
                            NORMAL_SEGMENT normalSegment = normalSegmentList[i];
                            if (startTime < normalSegment.StartTime)
                            {
                                break;
                            }
                            if (startTime <= normalSegment.EndTime)
                            {
                                normalSegmentList.RemoveAt(i);
                                if (normalSegment.ConMetaList == null)
                                {
                                    normalSegment.ConMetaList = new List<EVENT_T_P2>();
                                }
                                normalSegment.ConMetaList.AddRange(presentEventList);
                                normalSegmentList.Insert(i, normalSegment);
                                break;
                            }
                        }
                    }
                }
            }

            resultDictionary.Add(true, normalSegmentList);
            resultDictionary.Add(false, alarmSegmentList);
            
            return resultDictionary;
        }
        #endregion

        #region -Playb Video Method-
        private void CancelDeviceSearchEvent(Device device)
        {
            SDKShell.StopDeviceSearchEvent(device);
        }

        /// <summary>
        /// Prepares the UI for a playback run. Navigation controls are disabled, the slider is
        /// reset, the metadata text boxes are bound, and the slider seek handlers are subscribed.
        /// PlaybackVideoFinished re-enables the same six controls disabled here.
        /// </summary>
        private void PlaybackVideoStarted(Device device, DateTime inTime, DateTime outTime, bool resetMode, bool resetModeRange)
        {
            EnabledTabItemMethod(tabLiveView, false);
            EnabledButtonMethod(btnPlaySource, false);
            EnabledSourceListBoxItemsMethod(ViewType.PLAY_VIEW, false);
            EnabledButtonMethod(btnSearchFilter, false);
            EnabledCalendarMethod(calendarPlay, false);
            EnabledEventTreeMethod(tvEvent, false);

            SetPlayerControlsMethod(false, true, false, false, false);
            // resetMode decides how the slider is reset for the inTime–outTime range.
            // resetModeRange additionally makes the play thumb visible.
            ResetPlaySliderValue(resetMode, inTime, outTime);

            if (resetModeRange)
            {
                MakePlayerSliderPlayThumbVisibleMethod(true, true);
            }

            SDKBinding.CreateBufferTimeBinding(PlayerSlider);
            SDKBinding.CreateNowTimeBinding(PlayerSlider);

            // The metadata parser comes from the IFRAME_META_DATA callback. The company and
            // vehicle text boxes are both bound through that same parser.
            var decoder = SDKShell.CreateCallback(CallbackType.IFRAME_META_DATA).MetadataParse;
            Ui.Data.MetadataBinding.CreateCompanyBinding(TxtCompany, decoder);
            Ui.Data.MetadataBinding.CreateVehicleIDBinding(TxtVehcileID, decoder); 

            /* Play decoded data */
            PlaybackDecoded(true);
            PlaybackWhenVideoTimeChanged(true);

            // Only multi-file devices get the extra multi-file update hook.
            if (device.Type == DeviceType.DEVICE_MULTI_FILE)
            {
                PlaybackUpdateMultiFile(true);
            }

            /**
             *  顺序必须按照PreviewNowTimeChangedByDragStarted ->playerSlider1_NowTimeChangedByDragCompleted
             *  ->playerSlider1_NowTimeChangedByMouseClick 否则会出现由鼠标点击和松开三次连续事件造成的混乱
             */
            PlayerSlider.PreviewNowTimeChangedByDragStarted -= PlayerSlider_PreviewNowTimeChangedByDragStarted;
            // Each handler is detached before it is attached again, so calling this method for
            // several playback runs leaves exactly one subscription per event instead of stacking
            // duplicates.
            PlayerSlider.PreviewNowTimeChangedByDragStarted += PlayerSlider_PreviewNowTimeChangedByDragStarted;

            PlayerSlider.NowTimeChangedByDragCompleted -= PlayerSlider_NowTimeChangedByDragCompleted;
            PlayerSlider.NowTimeChangedByDragCompleted += PlayerSlider_NowTimeChangedByDragCompleted;

            PlayerSlider.NowTimeChangedByMouseClick -= PlayerSlider_NowTimeChangedByMouseClick;
            PlayerSlider.NowTimeChangedByMouseClick += PlayerSlider_NowTimeChangedByMouseClick;
        }

        /// <summary>
        /// Restores the UI when playback ends. The replay flag passed to the player controls is
        /// true when there is no async result or no async state.
        /// </summary>
        private void PlaybackVideoFinished(IAsyncResult ir)
        {
            EnabledTabItemMethod(tabLiveView, true);
            EnabledButtonMethod(btnPlaySource, true);
            EnabledSourceListBoxItemsMethod(ViewType.PLAY_VIEW, true);
            EnabledButtonMethod(btnSearchFilter, true);
            EnabledCalendarMethod(calendarPlay, true);
            EnabledEventTreeMethod(tvEvent, true);

            bool replay = ir == null || ir.AsyncState == null;
            SetPlayerControlsMethod(true, true, false, false, replay);

            // Resumes the video-time callback, in case a slider drag or click left it paused.
            SDKShell.PauseCallback(CallbackType.STATUS_VIDEO_TIME, false);
        }

        private void PlayerSlider_PreviewNowTimeChangedByDragStarted(object sender, RoutedEventArgs e)
        {
            // Records whether playback was paused before the drag; the PlayForward button type is taken
            // to mean paused. Drag completion uses this to decide between resuming and seeking to
            // a frame.
            _IsPausePlay = (btnForwardPlay.Type == PlayerButtonType.PlayForward);

            // Only DVR devices are told to pause while the thumb is dragged.
            var device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);

            if (device != null && device.Type == DeviceType.DEVICE_DVR)
            {
                SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.PAUSE, Speed.SPEED_0X);
            }
            ResetPlayerSliderChangeRangeEnabledMethod(false, false);

            // Video-time updates stay paused until one of the drag-completion paths, or
            // PlaybackVideoFinished, resumes them.
            SDKShell.PauseCallback(CallbackType.STATUS_VIDEO_TIME, true);
        }

        /// <summary>
        /// Reports whether the slider's current time falls inside any normal or alarm segment held
        /// in PlayerSlider.Tag. Each segment is half-open: start inclusive, end exclusive. For
        /// example, with a segment 10:00–10:05, a time of 10:05 is outside. The result is false
        /// when the Tag is not a bool-keyed dictionary or when NowTime has no value, because lifted
        /// comparisons with null are false.
        /// </summary>
        private bool IsInSegmentRange()
        {
            var searchInfo = PlayerSlider.Tag as Dictionary<bool, object>;
            if (searchInfo != null)
            {
                var triggerTime = PlayerSlider.NowTime;
                if (searchInfo.ContainsKey(true))
                {
                    var normalSegmentList = (List<NORMAL_SEGMENT>)searchInfo[true];
                    foreach (var segment in normalSegmentList)
                    {
                        if (segment.StartTime <= triggerTime && segment.EndTime > triggerTime)
                            return true;
                    }
                }

                if (searchInfo.ContainsKey(false))
                {
                    var alarmSegmentList = (List<ALARM_SEGMENT>)searchInfo[false];
                    foreach (var segment in alarmSegmentList)
                    {
                        if (segment.StartTime <= triggerTime && segment.EndTime > triggerTime)
                            return true;
                    }
                }
            }
            return false;
        }

        private void PlayerSlider_NowTimeChangedByDragCompleted(object sender, RoutedEventArgs e)
        {
            // A drop outside every segment leaves playback where it was, and resumes the time
            // callback and, if it was playing, the recorder.
            if (!IsInSegmentRange())
            {
                if (!_IsPausePlay)
                {
                    ResetPlayerSliderChangeRangeByDirection();
                    var device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
                    if (device != null && device.Type == DeviceType.DEVICE_DVR)
                    {
                        SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.FORWARD_PLAY, Speed.SPEED_1X);
                    }
                }
                SDKShell.PauseCallback(CallbackType.STATUS_VIDEO_TIME, false);
                return;
            }
            // From here, the drop landed inside a segment.
            _IsFirstPlay = false;
            // If playback was running before the drag, or is still buffering, the drop restarts
            // playback at the new time with SEEK_AND_PLAY, and DVR devices are set back to forward
            // play at 1x.
            if (!_IsPausePlay || _IsBuffering)
            {
                ResetPlayerSliderChangeRangeByDirection();
                PlaybackResetByChangePlayThumb(PlayerSlider.NowTime, PlayerSlider.InTime, PlayerSlider.OutTime, PlayTimeMode.SEEK_AND_PLAY, false, true);
                SDKShell.PauseCallback(CallbackType.STATUS_VIDEO_TIME, false);

                var device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
                if (device != null && device.Type == DeviceType.DEVICE_DVR)
                {
                    SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.FORWARD_PLAY, Speed.SPEED_1X);
                }
            }
            else
            {
                // If playback was paused, the device seeks to the new time with the fragment ID
                // found for that time and shows a single frame at 0x speed.
                var device = GetDeviceBySelectedListBoxItemMethod(ViewType.PLAY_VIEW);
                uint fragId = GetFragId(PlayerSlider.NowTime);
                SDKShell.PlayTimeControl(device, ViewType.PLAY_VIEW, PlayTimeMode.NORMAL_SEEK, Share.ConvertToTimeStamp(PlayerSlider.NowTime.Value), fragId, _IsAudioMute);
                SDKShell.ViewInfoControl(device, ViewType.PLAY_VIEW, ViewInfoType.SEEK_FRAME, Speed.SPEED_0X);
                // The button is set to Pause before its click handler is run with that same
                // button, so the handler runs from the Pause state.
                btnForwardPlay.Type = PlayerButtonType.Pause;
                btnForwardPlay_Click(btnForwardPlay, new RoutedEventArgs());             // Possbile to change the icon type.

                FixNowTimeNullBindingIssueMethod(PlayerSlider.NowTime);
                SDKShell.PauseCallback(CallbackType.STATUS_VIDEO_TIME, false);
            }
        }

        /// <summary>
        /// Handles a click on the slider. It seeks to the nearest playable time found for the
        /// clicked point, then refreshes the buffer time, the GPS route and the graph.
        /// </summary>
        private void PlayerSlider_NowTimeChangedByMouseClick(object sender, RoutedEventArgs e)
        {
            // Clicks in a month other than InTime's month are ignored.
            if (PlayerSlider.MouseMoveTime.Value.Month != PlayerSlider.InTime.Value.Month)
            {
                return;
            }

            bool bEventTime = false;
            // Only the day of month is compared with the known event days. The month was already
            // checked against InTime above, so a click is accepted when its day number matches any
            // entry.
            foreach (DateTime time in _AllEventDays)
            {
                if (time.Day == PlayerSlider.MouseMoveTime.Value.Day)
                {
                    bEventTime = true;
                }
            }
            if (bEventTime == false)
            {
                return;
            }
            // Video-time updates are paused before the slider time bar is moved to the clicked
            // point.
            SDKShell.PauseCallback(CallbackType.STATUS_VIDEO_TIME, true);
            UpdateSliderTimeBar(PlayerSlider.MouseMoveTime);

            {
                // SearchSegmentPlayTimeMethod can return null, and the null value is still passed
                // to the buffer-time reset and the playback reset below.
                var nowTime = SearchSegmentPlayTimeMethod(PlayerSlider.MouseMoveTime);
                
                if (nowTime != null)
                    System.Diagnostics.Debug.Write(string.Format("***- PlayerSlider_NowTimeChangedByMouseClick ({0}) -***", nowTime.Value.ToString(Share.DT_FMT_TIME)));
                else
                    System.Diagnostics.Debug.Write("***- PlayerSlider_NowTimeChangedByMouseClick (nil) -***");
                
                ResetPlayerSliderBufferTime(nowTime);
                PlaybackResetByChangePlayThumb(nowTime, PlayerSlider.InTime, PlayerSlider.OutTime, (PlayTimeMode.SEEK_AND_PLAY), true, true);
                // The GPS route is moved only when a play time was found. The graph is redrawn in
                // either case.
                if (nowTime.HasValue)
                {
                    ResetRouteOfGPS(nowTime.Value);
                }
                ResetDrawGraph();
            }
        }
        #endregion -Play Video Method-
    }
}
