/*
 * Builds a path between two items of any type in two passes: a flood outward from the end gives
 * every reachable item a score, then a greedy walk from the start keeps stepping to the
 * lowest-scored unvisited neighbour. The pool is only checked for start and end; adjacency comes
 * from the supplied delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class GenericAStar<T>
{
    public delegate List<T1> GetAdjacent<T1>(T1 c);

    public delegate float ScoreHeuristic<T1>(T1 c);

    public List<T> pool;
    public List<T> openSet;
    public List<T> closedSet;
    public List<T> path;

    public Dictionary<T, float> scores;

    public List<T> GeneratePath(List<T> pPool, T pStart, T pEnd, GetAdjacent<T> pAdjacency,
        ScoreHeuristic<T> pHeuristic)
    {
        pool = pPool;
        if(!pPool.Contains(pStart) || !pPool.Contains(pEnd))
        {
            return new List<T>();
        }
        openSet = new List<T>() { pEnd };
        scores = new Dictionary<T, float>() { { pEnd, 0 } };

        T current = pEnd;

        do
        {
            List<T> adjacent = pAdjacency(current);
            foreach (T n in adjacent)
            {
                if (scores.ContainsKey(n)) continue;

                // Scores add up along the flood: with the end at 0, a neighbour with heuristic 2
                // gets 2 and its neighbour with heuristic 3 gets 5; an item keeps the score from
                // whichever neighbour reached it first.
                scores.Add(n, scores[current] + pHeuristic(n));
                openSet.Add(n);
            }
            openSet.Remove(current);
            if (openSet.Count > 0)
            {
                current = openSet[0];
            }
        } while (openSet.Count > 0);

        T work = pStart;
        path = new List<T>() { work };
        closedSet = new List<T>();
        closedSet.Add(work);

        while (work.Equals(pEnd) == false)
        {
            float best = float.MaxValue;
            T chosen = default(T);
            bool found = false;
            List<T> options = pAdjacency(work);
            foreach (T o in options)
            {
                if (closedSet.Contains(o)) continue;
                // Every examined neighbour is closed, not just the chosen one, so the walk never
                // comes back to it.
                closedSet.Add(o);
                if (!scores.ContainsKey(o)) continue;
                if (scores[o] < best)
                {
                    chosen = o;
                    best = scores[o];
                    found = true;
                }
            }
            // When no unclosed scored neighbour exists, the partial path is returned as it is.
            if (!found)
            {
                return path; // Path never reached goal, return what we have.
            }
            path.Add(chosen);
            work = chosen;
        }

        return path;
    }
}
