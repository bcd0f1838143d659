// Stand-in for the ArcGIS API's tasks (ESRI.ArcGIS.Client.Tasks): a QueryTask asks the server
// replacement in-process and completes later, on the Dispatcher queue.
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Server;

namespace ESRI.ArcGIS.Client.Tasks
{
    public class Query
    {
        public string Where { get; set; }
        public Geometry.Geometry Geometry { get; set; }
        public List<string> OutFields { get; } = new List<string>();
        public bool ReturnGeometry { get; set; }
        /// <summary>
        /// The query here never reads OutSpatialReference, so results keep the data's coordinates,
        /// whereas ArcGIS Server projects them.
        /// </summary>
        public SpatialReference OutSpatialReference { get; set; }
    }

    public class FeatureSet
    {
        public List<Graphic> Features { get; } = new List<Graphic>();
    }

    public class QueryEventArgs : EventArgs
    {
        public QueryEventArgs(FeatureSet featureSet) { FeatureSet = featureSet; }
        public FeatureSet FeatureSet { get; }
    }

    public class TaskFailedEventArgs : EventArgs
    {
        public TaskFailedEventArgs(Exception error) { Error = error; }
        public Exception Error { get; }
    }

    public class QueryTask
    {
        public QueryTask(string url) { Url = url; }

        public string Url { get; set; }
        public event EventHandler<QueryEventArgs> ExecuteCompleted;
        public event EventHandler<TaskFailedEventArgs> Failed;

        public void ExecuteAsync(Query query)
        {
            Dispatcher.BeginInvoke(() =>
            {
                FeatureSet set;
                try
                {
                    set = GisServer.Query(Url, query);
                }
                catch (Exception error)
                {
                    Failed?.Invoke(this, new TaskFailedEventArgs(error));
                    return;
                }
                ExecuteCompleted?.Invoke(this, new QueryEventArgs(set));
            });
        }
    }
}
