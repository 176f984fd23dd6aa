/*
 * Orders a list of point pairs in place into a short route. Starting at startpos, or the first
 * pair's First point, it repeatedly takes the pair whose First point is nearest the previous
 * pair's Second point. The greedy order is then improved by 2-opt reversals until no swap helps or
 * 10000 ms pass. Lists of fewer than two pairs are left untouched.
 */
using devDept.Geometry;
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Cam2d2.Bev5xV2 {
    class ClosestSorter {
        public static void Sort(List<Pair<Point3D, Point3D>> points, Point3D startpos = null) {

            LinkedList<Pair<Point3D, Point3D>> pointsToProcess = new LinkedList<Pair<Point3D, Point3D>>(points);
            if(pointsToProcess.Count < 2) {
                return;
            }

            var orderedPoints = new LinkedList<Pair<Point3D, Point3D>>();
            if(startpos == null) {
                startpos = pointsToProcess.First.Value.First;
            }

            orderedPoints.AddLast(FindClosestAndRemove(startpos, pointsToProcess));
            while(pointsToProcess.Count > 0) {
                orderedPoints.AddLast(FindClosestAndRemove(orderedPoints.Last.Value.Second, pointsToProcess));
            }

            points.Clear();
            points.AddRange(orderedPoints.ToArray());

            RemoveCross(points, 10000);
        }

        //this method runs through the unordered points and finds the closest one to the
        //position passed in the first argument.  It returns the closest match, and
        //removes it from points.  Be aware that when we do this, we are completely 
        //changing the input list.
        private static Pair<Point3D, Point3D> FindClosestAndRemove(Point3D pos, LinkedList<Pair<Point3D, Point3D>> points) {
            LinkedListNode<Pair<Point3D, Point3D>> node = points.First;
            LinkedListNode<Pair<Point3D, Point3D>> lastNode = node;

            double shortestDistSq = Point3D.DistanceSquared(pos, lastNode.Value.First);
            node = node.Next;
            while(node != null) {
                double candDistSq = Point3D.DistanceSquared(node.Value.First, pos);
                // Because the comparison is <=, the later pair wins on equal distances.
                if(candDistSq <= shortestDistSq) {
                    shortestDistSq = candDistSq;
                    lastNode = node;
                }
                node = node.Next;
            }

            Pair<Point3D, Point3D> retval = lastNode.Value;
            points.Remove(lastNode);
            return retval;
        }

        /// <summary>
        /// Compares the links v1→v1+1 and v2→v2+1 with the reconnection v1→v2 and v1+1→v2+1, using
        /// squared distances. It reverses the pairs in between only when the new total is more than
        /// 10% shorter. Only pair order is reversed; First and Second inside each pair stay as they
        /// are.
        /// </summary>
        private static bool TwoOpt(List<Pair<Point3D, Point3D>> tour, int v1, int v2) {
            double dist1 = Point3D.DistanceSquared(tour[v1].Second, tour[v1 + 1].First);
            double dist2 = Point3D.DistanceSquared(tour[v2].Second, tour[v2 + 1].First);
            double dist3 = Point3D.DistanceSquared(tour[v1].Second, tour[v2].First);
            double dist4 = Point3D.DistanceSquared(tour[v1 + 1].Second, tour[v2 + 1].First);
            if((dist3 + dist4) * 1.1 < dist1 + dist2) {
                ReverseSubtour(tour, v1 + 1, v2);
            } else {
                return false;
            }

            return true;
        }

        private static void ReverseSubtour(List<Pair<Point3D, Point3D>> t, int v1, int v2) {
            for(; v2 > v1; v1++, v2--) {
                Pair<Point3D, Point3D> tempVal = t[v1];
                t[v1] = t[v2];
                t[v2] = tempVal;
            }
        }

        // TSP min cross function
        private static bool RemoveCross(List<Pair<Point3D, Point3D>> tour, int ms) {
            int count = tour.Count;
            bool retVal = false;
            Stopwatch s1 = new Stopwatch();
            s1.Start();
            while(s1.ElapsedMilliseconds < ms) {
                bool anyChanges = false;
                // After a change, i is decremented and the inner loop is left, so the same i is
                // retried once the for loop increments it. The stopwatch check also ends work
                // mid-pass when time runs out.
                for(int i = 1; i < count - 1; i++) {
                    if(s1.ElapsedMilliseconds > ms) {
                        break;
                    }

                    for(int j = (i + 2); j <= count - 1; j++) {
                        if(TwoOpt(tour, i - 1, j - 1)) {
                            anyChanges = true;
                            retVal = true;
                            i--;
                            break;
                        }
                    }
                }
                if(!anyChanges)
                    break;
            }
            return retVal;
        }
    }
}
