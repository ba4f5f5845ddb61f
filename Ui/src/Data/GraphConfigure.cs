/*
 * Holds process-wide graph settings in static fields: the scale type, which starts at MIN_2, and a
 * per-graph-type detail dictionary, which stays null until something assigns it.
 */
using System.Collections.Generic;

namespace Ui.Data {
    /// <summary>
    /// Graph Configuration
    /// </summary>
    public class GraphConfigure {
        private static GraphScaleType _ScaleType = GraphScaleType.MIN_2;        
        private static Dictionary<GraphType, object> _DicGraphTypeDetail = null;

        public static GraphScaleType ScaleType {
            get { return _ScaleType; }
            set { _ScaleType = value; }
        }

        public static Dictionary<GraphType, object> DicGraphTypeDetail {
            get { return _DicGraphTypeDetail; }
            set { _DicGraphTypeDetail = value; }
        }
    }
}
