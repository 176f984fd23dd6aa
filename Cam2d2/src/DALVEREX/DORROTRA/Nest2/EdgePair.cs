/*
 * Describes how edge A touches edge B once B is moved by the vector bv. Classify, run from the
 * constructor, finds the contact point Pt and a Type. For valid contacts it also sets a slide
 * vector V along the edge named by VEdge. IsPossible then checks a candidate move v from Pt
 * against that Type's side rules, CompareTo sorts pairs by A's index, and the Plot methods draw
 * the pair as CAD entities.
 */
using System;
using System.Collections.Generic;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.DORROTRA.Nest2
{
    class EdgePair : IComparable
    {
        Edge A;
        Edge B;
        public Point2d Pt;

        /// <summary>
        /// Sort key: the index of edge A.
        /// </summary>
        public int Idx
        {
            get { return A.Idx; }
        }

        public bool Valid;
        public Vector2d V;

        public EdgePairType Type = EdgePairType.None;

        public Edge VEdge;

        public EdgePair(Edge a, Edge b, Vector2d bv)
        {
            A = a;
            B = b;
            Classify(bv);
        }

        public List<LinkListNode<Entity>> Plot(Vector2d bv)
        {
            List<LinkListNode<Entity>> list = new List<LinkListNode<Entity>>();

            // B is drawn translated by bv, the same geometry Classify uses: A yellow, moved B
            // green, Pt green when valid and red otherwise, and V as a red line.
            Line2d t = new Line2d(B.L);
            t.Translate(bv);
            list.Add(CadAPI.AddLine(A.L, CadColor.Yellow));
            list.Add(CadAPI.AddLine(t, CadColor.Green));
            list.Add(CadAPI.AddPoint(Pt, Valid ? CadColor.Green : CadColor.Red));

            if (Valid)
                list.Add(CadAPI.AddLine(new Line2d (Pt, Pt + V), CadColor.Red));

            return list;
        }

        public List<LinkListNode<Entity>> Plot(Vector2d bv, int col)
        {
            List<LinkListNode<Entity>> list = new List<LinkListNode<Entity>>();
            // Invalid pairs have no meaningful V, so nothing is drawn for them.
            if (!Valid)
                return list;

            list.Add(CadAPI.AddPoint(Pt, col));
            list.Add(CadAPI.AddLine(new Line2d (Pt, Pt + V), col));
                      
            return list;
        }

        public bool IsPossible(Vector2d v, Vector2d bv)
        {
            // p is the moved point in A's frame; pB shifts it back by bv so that B's untranslated
            // line can be tested directly.
            Point2d p = Pt + v;
            Point2d pB = new Point2d (p);
            pB.Translate(-bv);
            switch (Type)
            {
                // For endpoint contacts, the move is allowed if either edge's side test passes.
                case EdgePairType.EndEndLeft:
                    return A.Left (p) || B.Left (pB);
                case EdgePairType.EndEndRight:
                    return A.Right(p) || B.Right(pB);
                case EdgePairType.EndStartLeft:
                    return A.Left(p) || B.Right (pB);
                case EdgePairType.EndStartRight:
                    return A.Right(p) || B.Left (pB);
                // With no contact found, nothing blocks the move.
                case EdgePairType.None:
                    return true;
                case EdgePairType.OnA:
                    return A.Right(p);
                case EdgePairType.OnB:
                    return B.Left(pB);
                case EdgePairType.Parallell:
                    return A.Right(p);
                case EdgePairType.StartEndLeft:
                    return A.Left(p) || B.Right(pB);
                case EdgePairType.StartEndRight:
                    return A.Right(p) || B.Left(pB);
                case EdgePairType.StartStartLeft:
                    return A.Left(p) || B.Left(pB);
                case EdgePairType.StartStartRight:
                    return A.Right(p) || B.Right(pB);
            }
            // Any Type not listed is rejected.
            return false;
        }

        private void Classify(Vector2d bv)
        {
            Line2d t = new Line2d(B.L);
            t.Translate(bv);
            // Wrapping the translated line in an Edge reuses its endpoint and side helpers; the
            // index and stationary flag play no part here.
            Edge bT = new Edge(t, 0, false);

            // Cases are tried in order and the first endpoint match within 1e-06 wins, so
            // coinciding endpoints take priority over a point lying on the other edge.
            if (A.End.Distance(bT.End) < 1e-06)
            {
                Pt = A.End;
                Side sd = A.SideOf(bT.Start);

                Type = sd == Side.Left ? EdgePairType.EndEndLeft : EdgePairType.EndEndRight;

                Valid = false;
            }
            else if (A.Start.Distance(bT.End) < 1e-06)
            {
                // Example: A runs from (0,0) to (10,0) and moved B ends at (0,0); if B's start
                // lies right of A, V becomes (10,0), a slide along the whole of A.
                Pt = A.Start;
                if (A.SideOf(bT.Start) == Side.Left)
                {
                    Valid = false;
                    Type = EdgePairType.StartEndLeft;
                }
                else
                {
                    Valid = true;
                    V = A.End - Pt;
                    Type = EdgePairType.StartEndRight;
                    VEdge = A;
                }
            }
            else if (A.End.Distance(bT.Start) < 1e-06)
            {
                Pt = A.End;
                if (A.SideOf(bT.End) == Side.Left)
                {
                    Valid = false;
                    Type = EdgePairType.EndStartLeft;
                }
                else
                {
                    Valid = true;
                    // V points from moved B's end back to its start, so it runs along B backwards.
                    V = Pt - bT.End;
                    Type = EdgePairType.EndStartRight;
                    VEdge = B;
                }
            }
            else if (A.Start.Distance(bT.Start) < 1e-06)
            {
                Pt = A.Start;
                if (A.SideOf(bT.End) == Side.Left)
                {
                    Valid = true;
                    V = Pt - bT.End;
                    Type = EdgePairType.StartStartLeft;
                    VEdge = B;
                }
                else
                {
                    Valid = true;
                    V = A.End - Pt;
                    Type = EdgePairType.StartStartRight;
                    VEdge = A;
                }
            }
            else if (A.L.Distance(bT.End) < 1e-06)
            {
                Valid = true;
                Pt = bT.End;
                V = A.End - Pt;
                Type = EdgePairType.OnA;
                VEdge = A;
            }
            else if (bT.L.Distance(A.End) < 1e-06)
            {
                Valid = true;
                Pt = A.End;
                // A's end lies on moved B; V runs from B's end back to that point.
                V = Pt - bT.End;
                Type = EdgePairType.OnB;
                VEdge = B;
            }
            else
            {
                Valid = false;
            }
            // A slide shorter than 1e-09 moves nothing, so the pair is marked invalid.
            if (Valid && V.Length < 1e-09)
                Valid = false;
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            EdgePair ep = obj as EdgePair;
            // Equal indexes compare V lengths in reverse, so the longer slide sorts first: with
            // index 3 and lengths 5 and 2, the 5 comes before the 2.
            return ep.Idx == Idx ? ep.V.Length.CompareTo(V.Length) : Idx.CompareTo (ep.Idx);
        }

        #endregion
    }
}
