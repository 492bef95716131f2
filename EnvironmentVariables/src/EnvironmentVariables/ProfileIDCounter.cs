/*
 * Counts parent IDs over a series of runs with the same Add-then-finishedRun cycle as the
 * precursor-based counter, but keys only on the parent. A parent enters the full profiles when it
 * is identified in the first run. It leaves them the first time a later run sees it without
 * identifying it. Sparse collects every parent that was ever identified.
 */
using System.Collections.Generic;

namespace EnvironmentVariables
{
    public class ProfileIDCounter : IProfileCountStrategy
    {
        HashSet<string> identifiedPerRun = new HashSet<string>();
        HashSet<string> allPerRun = new HashSet<string>();

        HashSet<string> sparseProfiles = new HashSet<string>();
        HashSet<string> fullProfiles = new HashSet<string>();
        HashSet<string> globalAll = new HashSet<string>();
        
        public void AddRange( IEnumerable<string> parentIds, string precursorId, bool identified)
        {
			foreach( string parent in parentIds)
            {
                Add( parent, precursorId, identified);
            }
        }

        public void Add(string parentId, string precursorId, bool identified)
        {
            if ( identified )
            {
                identifiedPerRun.Add( parentId );
            }

            allPerRun.Add( parentId );

            globalAll.Add( parentId );
        }


        public void finishedRun(bool first)
        {
            sparseProfiles.UnionWith(identifiedPerRun);

            if (first)
            {
                fullProfiles.UnionWith(identifiedPerRun);
            }
            else
            {
                // Parents seen in this run but not identified. Example: the first run identifies
                // {P,Q}; the second run sees P, Q and R but identifies only Q. This set is then
                // {P,R}, full becomes {Q}, and R was never full.
                HashSet<string> colorizedIDs = new HashSet<string>( allPerRun );                                
                colorizedIDs.ExceptWith( identifiedPerRun );
                fullProfiles.ExceptWith( colorizedIDs );
            }

            identifiedPerRun.Clear();
            allPerRun.Clear();
        }
        
        public int SparseCount
        {
            get { return sparseProfiles.Count; }
        }

        public int FullCount
        {
            get { return fullProfiles.Count; }
        }

        public int AllCount
        {
            get { return globalAll.Count; }
        }

        public void Clear()
        {
            identifiedPerRun.Clear();
            sparseProfiles.Clear();
            fullProfiles.Clear();
            allPerRun.Clear();
            globalAll.Clear();
        }
    }
}
