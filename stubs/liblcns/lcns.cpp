// Stand-in for the native nesting engine liblcns.dll that Cam2d2/src/CNS.cs imports by ordinal.
// A small bottom-left / first-fit engine: each part copy is placed by the bounding box of its
// outline (in every orientation the part allows) on the sheets, in sheet priority order, keeping
// the interpart gap between parts, the sheet gaps to the border, inside the sheet outline and off
// its defects, save the boundaries inside them (a hole of a part on the sheet). Every entry point
// is exported under its name and under its ordinal ("#N"), which is the name Mono looks up for
// EntryPoint = "#N"; Mono finds liblcns.so for "liblcns.dll".
#include <algorithm>
#include <cmath>
#include <cstdio>
#include <string>
#include <vector>

namespace {

struct Pt { double x, y; };
struct Element { double x, y, left_deflection; };
struct Box {
    double x0 = 1e300, y0 = 1e300, x1 = -1e300, y1 = -1e300;
    void add(double x, double y) { x0 = std::min(x0, x); y0 = std::min(y0, y); x1 = std::max(x1, x); y1 = std::max(y1, y); }
    bool valid() const { return x0 <= x1 && y0 <= y1; }
    double w() const { return x1 - x0; }
    double h() const { return y1 - y0; }
};
typedef std::vector<Pt> Poly;

// CNS.Objective, CNS.Origin, CNS.Status
enum { MinimizeXThenY, MinimizeArea, MinimizeYThenX, IntelligentMininizeX, NoReusableOffcut, IntelligentMinimizeY };
enum { BottomLeft, TopLeft, BottomRight, TopRight };
enum { StatusOk = 0, StatusBadPartGeometry = 1, StatusBadSheetGeometry = 14 };

// An element carries the deflection of the edge that ends at it: the signed height of the arc's
// middle over the chord, positive to the left of the edge direction. Arcs are cut into chords.
Poly Flatten(const Element* el, int n)
{
    Poly p;
    for (int i = 0; i < n; i++) {
        double d = i > 0 ? el[i].left_deflection : 0.0;
        if (d != 0.0) {
            Pt a = p.back(), b = { el[i].x, el[i].y };
            double cx = b.x - a.x, cy = b.y - a.y, c = std::sqrt(cx * cx + cy * cy);
            if (c > 0) {
                double nx = -cy / c, ny = cx / c;
                double r = (c * c / 4 + d * d) / (2 * std::fabs(d));
                double k = d - (d > 0 ? r : -r);
                double ox = (a.x + b.x) / 2 + nx * k, oy = (a.y + b.y) / 2 + ny * k;
                double a0 = std::atan2(a.y - oy, a.x - ox);
                double sweep = -4.0 * std::atan(2.0 * d / c);
                const int steps = 16;
                for (int s = 1; s < steps; s++) {
                    double t = a0 + sweep * s / steps;
                    p.push_back({ ox + r * std::cos(t), oy + r * std::sin(t) });
                }
            }
        }
        p.push_back({ el[i].x, el[i].y });
    }
    return p;
}

Poly FromPoints(const Pt* pts, int n) { return Poly(pts, pts + n); }

double Area(const Poly& p)
{
    double a = 0;
    for (size_t i = 0; i < p.size(); i++) {
        const Pt& u = p[i]; const Pt& v = p[(i + 1) % p.size()];
        a += u.x * v.y - v.x * u.y;
    }
    return a / 2;
}

bool Inside(const Poly& p, double x, double y)
{
    bool in = false;
    for (size_t i = 0, j = p.size() - 1; i < p.size(); j = i++) {
        if ((p[i].y > y) != (p[j].y > y) && x < (p[j].x - p[i].x) * (y - p[i].y) / (p[j].y - p[i].y) + p[i].x)
            in = !in;
    }
    return in;
}

// True when segment ab passes through the open box (touching its border does not count).
bool SegmentCrossesBox(Pt a, Pt b, const Box& r)
{
    double t0 = 0, t1 = 1, dx = b.x - a.x, dy = b.y - a.y;
    double p[4] = { -dx, dx, -dy, dy };
    double q[4] = { a.x - r.x0, r.x1 - a.x, a.y - r.y0, r.y1 - a.y };
    for (int i = 0; i < 4; i++) {
        if (p[i] == 0) { if (q[i] <= 0) return false; continue; }
        double t = q[i] / p[i];
        if (p[i] < 0) t0 = std::max(t0, t); else t1 = std::min(t1, t);
        if (t0 >= t1) return false;
    }
    return t1 - t0 > 1e-12;
}

bool PolyMeetsBox(const Poly& p, const Box& r)
{
    for (size_t i = 0; i < p.size(); i++) {
        if (SegmentCrossesBox(p[i], p[(i + 1) % p.size()], r)) return true;
        if (p[i].x > r.x0 && p[i].x < r.x1 && p[i].y > r.y0 && p[i].y < r.y1) return true;
    }
    return Inside(p, (r.x0 + r.x1) / 2, (r.y0 + r.y1) / 2);
}

bool BoxInPoly(const Poly& p, const Box& r)
{
    if (!Inside(p, (r.x0 + r.x1) / 2, (r.y0 + r.y1) / 2)) return false;
    for (size_t i = 0; i < p.size(); i++)
        if (SegmentCrossesBox(p[i], p[(i + 1) % p.size()], r)) return false;
    return true;
}

struct Order;

struct Sheet {
    Order* order;
    int quantity;
    Poly outline;
    std::vector<Poly> defects, boundaries;
    double gl = 0, gr = 0, gb = 0, gt = 0;
    int priority = 0, objective = -1, index = 0;
    std::string user;
};

struct Orientation { int flip; double angle; };

struct Part {
    Order* order;
    int quantity, optional = 0, priority = 0, index = 0;
    std::vector<Poly> outer, holes, paths;
    bool flip_allowed = false, rotation_allowed = false, has_general = false;
    double rotation_step = 0;
    std::vector<Orientation> specific;
    std::string user;

    std::vector<Orientation> Orientations() const
    {
        std::vector<Orientation> o = specific;
        if (o.empty() || has_general) {
            std::vector<double> angles;
            if (rotation_allowed) {
                double step = rotation_step > 0 ? rotation_step : 90;
                for (double a = 0; a < 360 - 1e-9; a += step) angles.push_back(a);
            } else
                angles.push_back(0);
            for (double a : angles) {
                o.push_back({ 0, a });
                if (flip_allowed) o.push_back({ 1, a });
            }
        }
        return o;
    }

    // The box of the part mirrored about the X axis when flipped, then turned by angle degrees
    // about the origin (the transform the caller applies before the placement's translation).
    Box Bounds(const Orientation& o) const
    {
        Box b;
        double t = o.angle * M_PI / 180, cs = std::cos(t), sn = std::sin(t);
        for (const std::vector<Poly>* set : { &outer, &paths })
            for (const Poly& p : *set)
                for (const Pt& q : p) {
                    double y = o.flip ? -q.y : q.y;
                    b.add(q.x * cs - y * sn, q.x * sn + y * cs);
                }
        return b;
    }

    double NetArea() const
    {
        double a = 0;
        for (const Poly& p : outer) a += std::fabs(Area(p));
        for (const Poly& p : holes) a -= std::fabs(Area(p));
        return a;
    }
};

struct Placed { Part* part; double x, y; int flip; double angle; Box box; };

struct Nesting {
    Sheet* sheet;
    std::vector<Placed> parts;
    double width = 0, height = 0;
};

struct Solution {
    std::vector<Nesting*> nestings;
    double fill = 0;
};

struct Computation {
    Order* order;
    Solution* solution = nullptr;
    int status = StatusOk;
};

struct AssemblyGroup { Order* order; int quantity; };

struct Order {
    double gap = 0;
    int objective = MinimizeXThenY, origin = BottomLeft;
    std::vector<Sheet*> sheets;
    std::vector<Part*> parts;
    std::vector<Computation*> computations;
    std::vector<Solution*> solutions;
    std::vector<Nesting*> nestings;
    std::vector<AssemblyGroup*> groups;
    ~Order()
    {
        for (auto p : sheets) delete p;
        for (auto p : parts) delete p;
        for (auto p : computations) delete p;
        for (auto p : solutions) delete p;
        for (auto p : nestings) delete p;
        for (auto p : groups) delete p;
    }
};

// The frame in which the origin corner is the bottom left one: x and y are mirrored for a right
// or top origin.
struct Frame {
    double sx, sy;
    explicit Frame(int origin) : sx(origin == BottomRight || origin == TopRight ? -1 : 1), sy(origin == TopLeft || origin == TopRight ? -1 : 1) {}
    Box Map(const Box& b) const
    {
        Box r; r.add(b.x0 * sx, b.y0 * sy); r.add(b.x1 * sx, b.y1 * sy); return r;
    }
    Poly Map(const Poly& p) const
    {
        Poly r; for (const Pt& q : p) r.push_back({ q.x * sx, q.y * sy }); return r;
    }
};

// One sheet copy being filled: its outline, defects and the placed boxes in the origin frame.
struct Layout {
    Frame frame;
    Poly outline;
    std::vector<Poly> defects, boundaries;
    Box usable;
    std::vector<Box> placed;
    double gap;
    int objective;

    Layout(const Sheet* s, const Order* o) : frame(o->origin), gap(o->gap)
    {
        objective = s->objective >= 0 ? s->objective : o->objective;
        outline = frame.Map(s->outline);
        for (const Poly& d : s->defects) defects.push_back(frame.Map(d));
        for (const Poly& b : s->boundaries) boundaries.push_back(frame.Map(b));
        Box b; for (const Pt& q : s->outline) b.add(q.x, q.y);
        usable.x0 = b.x0 + s->gl; usable.x1 = b.x1 - s->gr; usable.y0 = b.y0 + s->gb; usable.y1 = b.y1 - s->gt;
        usable = frame.Map(usable);
    }

    bool Fits(const Box& r) const
    {
        const double eps = 1e-9;
        if (r.x0 < usable.x0 - eps || r.x1 > usable.x1 + eps || r.y0 < usable.y0 - eps || r.y1 > usable.y1 + eps) return false;
        Box in = r; in.x0 += eps; in.y0 += eps; in.x1 -= eps; in.y1 -= eps;
        if (!BoxInPoly(outline, in)) return false;
        double g = gap - eps;
        for (const Box& p : placed)
            if (r.x0 < p.x1 + g && p.x0 < r.x1 + g && r.y0 < p.y1 + g && p.y0 < r.y1 + g) return false;
        // Half the interpart gap is kept from the defects (the caller grows the parts already on
        // the sheet by the other half).
        Box near = in; near.x0 -= gap / 2; near.y0 -= gap / 2; near.x1 += gap / 2; near.y1 += gap / 2;
        // A boundary inside a defect (the hole of a part on the sheet) is free again.
        for (const Poly& d : defects)
            if (PolyMeetsBox(d, near) && std::none_of(boundaries.begin(), boundaries.end(), [&](const Poly& b) { return BoxInPoly(b, near) && Inside(d, b[0].x, b[0].y); })) return false;
        return true;
    }

    // The lowest position (by the objective) at which a w x h box fits: candidates are the usable
    // corner and the right / top sides of the placed boxes and defects.
    bool Find(double w, double h, double& bx, double& by, double& key1, double& key2) const
    {
        std::vector<double> xs = { usable.x0 }, ys = { usable.y0 };
        for (const Box& p : placed) { xs.push_back(p.x1 + gap); ys.push_back(p.y1 + gap); }
        for (const Poly& d : defects) {
            Box b; for (const Pt& q : d) b.add(q.x, q.y);
            xs.push_back(b.x1 + gap / 2); ys.push_back(b.y1 + gap / 2);
        }
        for (const Pt& q : outline) { xs.push_back(q.x); ys.push_back(q.y); }
        for (const Poly& b : boundaries)
            for (const Pt& q : b) { xs.push_back(q.x + gap / 2); ys.push_back(q.y + gap / 2); }
        for (std::vector<double>* v : { &xs, &ys }) {
            std::sort(v->begin(), v->end());
            v->erase(std::unique(v->begin(), v->end(), [](double p, double q) { return std::fabs(p - q) < 1e-9; }), v->end());
        }
        struct Cand { double k1, k2, x, y; };
        std::vector<Cand> cands;
        Box used;
        for (const Box& p : placed) { used.add(p.x0, p.y0); used.add(p.x1, p.y1); }
        for (double x : xs)
            for (double y : ys) {
                if (x < usable.x0 - 1e-9 || y < usable.y0 - 1e-9 || x + w > usable.x1 + 1e-9 || y + h > usable.y1 + 1e-9) continue;
                Cand c = { x, y, x, y };
                if (objective == MinimizeYThenX || objective == IntelligentMinimizeY) { c.k1 = y; c.k2 = x; }
                else if (objective == MinimizeArea) {
                    Box e = used; e.add(x, y); e.add(x + w, y + h);
                    c.k1 = (e.x1 - usable.x0) * (e.y1 - usable.y0); c.k2 = x + y;
                }
                cands.push_back(c);
            }
        std::sort(cands.begin(), cands.end(), [](const Cand& a, const Cand& b) { return a.k1 < b.k1 || (a.k1 == b.k1 && a.k2 < b.k2); });
        for (const Cand& c : cands) {
            Box r; r.add(c.x, c.y); r.add(c.x + w, c.y + h);
            if (!Fits(r)) continue;
            bx = c.x; by = c.y; key1 = c.k1; key2 = c.k2;
            return true;
        }
        return false;
    }
};

// Places one copy of the part on the layout in the best of its orientations.
bool PlaceOne(Layout& lay, Part* part, Nesting* n)
{
    bool found = false;
    double best1 = 0, best2 = 0, bx = 0, by = 0;
    Orientation bo = { 0, 0 };
    Box bb;
    std::vector<std::pair<double, double>> sizes;
    for (const Orientation& o : part->Orientations()) {
        Box b = part->Bounds(o);
        if (!b.valid()) continue;
        // Orientations with the same box find the same place: the first of them is kept.
        bool seen = false;
        for (const auto& z : sizes) seen = seen || (std::fabs(z.first - b.w()) < 1e-9 && std::fabs(z.second - b.h()) < 1e-9);
        if (seen) continue;
        sizes.push_back({ b.w(), b.h() });
        Box fb = lay.frame.Map(b);
        double x, y, k1, k2;
        if (!lay.Find(fb.w(), fb.h(), x, y, k1, k2)) continue;
        if (found && (k1 > best1 + 1e-9 || (std::fabs(k1 - best1) <= 1e-9 && k2 >= best2))) continue;
        found = true; best1 = k1; best2 = k2; bx = x; by = y; bo = o; bb = b;
    }
    if (!found) return false;
    Box fb = lay.frame.Map(bb);
    Box placedf; placedf.add(bx, by); placedf.add(bx + fb.w(), by + fb.h());
    lay.placed.push_back(placedf);
    // Back to sheet coordinates: the translation moves the turned part's box onto the found box.
    Box real = lay.frame.Map(placedf);
    n->parts.push_back({ part, real.x0 - bb.x0, real.y0 - bb.y0, bo.flip, bo.angle, real });
    return true;
}

void Compute(Computation* c)
{
    Order* o = c->order;
    Solution* sol = new Solution();
    o->solutions.push_back(sol);
    c->solution = sol;
    for (Part* p : o->parts)
        if (p->outer.empty() || p->outer[0].size() < 2) { c->status = StatusBadPartGeometry; return; }
    for (Sheet* s : o->sheets)
        if (s->outline.size() < 3) { c->status = StatusBadSheetGeometry; return; }

    std::vector<Part*> order(o->parts.begin(), o->parts.end());
    std::stable_sort(order.begin(), order.end(), [](Part* a, Part* b) {
        if (a->priority != b->priority) return a->priority < b->priority;
        return a->NetArea() > b->NetArea();
    });
    std::vector<int> left, optional;
    for (Part* p : order) { left.push_back(std::max(0, p->quantity)); optional.push_back(std::max(0, p->optional)); }

    std::vector<Sheet*> sheets(o->sheets.begin(), o->sheets.end());
    std::stable_sort(sheets.begin(), sheets.end(), [](Sheet* a, Sheet* b) { return a->priority < b->priority; });

    double partarea = 0, sheetarea = 0;
    auto remaining = [&]() { for (int l : left) if (l > 0) return true; return false; };
    for (Sheet* s : sheets) {
        for (int copy = 0; copy < s->quantity && remaining(); copy++) {
            Layout lay(s, o);
            Nesting* n = new Nesting();
            n->sheet = s;
            for (size_t i = 0; i < order.size(); i++)
                while (left[i] > 0 && PlaceOne(lay, order[i], n)) left[i]--;
            if (n->parts.empty()) { delete n; break; }
            // Optional copies only fill sheets that are used anyway.
            for (size_t i = 0; i < order.size(); i++)
                while (optional[i] > 0 && PlaceOne(lay, order[i], n)) optional[i]--;
            Box e;
            for (const Box& b : lay.placed) { e.add(b.x0, b.y0); e.add(b.x1, b.y1); }
            n->width = e.x1 - lay.usable.x0;
            n->height = e.y1 - lay.usable.y0;
            double pa = 0;
            for (const Placed& p : n->parts) pa += p.part->NetArea();
            double sa = std::fabs(Area(s->outline));
            partarea += pa; sheetarea += sa;
            o->nestings.push_back(n);
            sol->nestings.push_back(n);
        }
    }
    sol->fill = sheetarea > 0 ? partarea / sheetarea : 0;
}

struct NoFitContext { Order* order; };
struct NoFitNesting { Sheet* sheet; std::vector<Placed> parts; };
struct NoFitGeometry { std::vector<std::vector<Poly>> polygons; };

Poly BoxPoly(const Box& b) { return { { b.x0, b.y0 }, { b.x1, b.y0 }, { b.x1, b.y1 }, { b.x0, b.y1 } }; }

const char* Path(const char* s, std::string& buf)
{
    buf = s ? s : "";
    std::replace(buf.begin(), buf.end(), '\\', '/');
    return buf.c_str();
}

void WritePoly(FILE* f, const char* what, const Poly& p)
{
    std::fprintf(f, "%s %d", what, (int)p.size());
    for (const Pt& q : p) std::fprintf(f, " %g %g", q.x, q.y);
    std::fprintf(f, "\n");
}

} // namespace

#define EXPORT(ordinal, ret, name, args) \
    extern "C" __attribute__((visibility("default"))) ret name args; \
    extern "C" __attribute__((visibility("default"))) ret name##_ordinal args __asm__("\"#" #ordinal "\"") __attribute__((alias(#name))); \
    extern "C" ret name args

EXPORT(38, Order*, NewLaunchingOrder, ()) { return new Order(); }
EXPORT(8, void, DeleteLaunchingOrder, (Order* o)) { delete o; }
EXPORT(40, void, SetInterpartGap, (Order* o, double gap)) { o->gap = gap; }
EXPORT(129, void, SetMultiplicityPreference, (Order*, int)) {}
EXPORT(86, void, SetOrigin, (Order* o, int origin)) { o->origin = origin; }
EXPORT(79, void, SetObjective, (Order* o, int objective)) { o->objective = objective; }
EXPORT(145, void, SetFillLastNestingStrategy, (Order*, int)) {}
EXPORT(77, void, UnLockLaunchingOrder, (Order*, int)) {}
EXPORT(175, void, SetMultiTorchMode, (Order*, int, int, double, double, int)) {}
EXPORT(177, void, SetMultiTorchCuttingPreference, (Order*, int, int)) {}
EXPORT(179, void, SetMultiTorchObjective, (Order*, double, double, int, double)) {}

EXPORT(14, void, GenerateLaunchingOrderProblemRaw, (Order* o, const char* file))
{
    std::string buf;
    FILE* f = std::fopen(Path(file, buf), "w");
    if (!f) return;
    std::fprintf(f, "gap %g\nobjective %d\norigin %d\n", o->gap, o->objective, o->origin);
    for (Sheet* s : o->sheets) {
        std::fprintf(f, "sheet %d quantity %d priority %d gaps %g %g %g %g\n", s->index, s->quantity, s->priority, s->gl, s->gr, s->gb, s->gt);
        WritePoly(f, " outline", s->outline);
        for (const Poly& p : s->defects) WritePoly(f, " defect", p);
        for (const Poly& p : s->boundaries) WritePoly(f, " boundary", p);
    }
    for (Part* p : o->parts) {
        std::fprintf(f, "part %d quantity %d optional %d priority %d\n", p->index, p->quantity, p->optional, p->priority);
        for (const Poly& q : p->outer) WritePoly(f, " outer", q);
        for (const Poly& q : p->holes) WritePoly(f, " hole", q);
        for (const Poly& q : p->paths) WritePoly(f, " path", q);
    }
    std::fclose(f);
}

EXPORT(116, Sheet*, AddNonRectangularSheetRaw, (Order* o, int quantity, int n, const Element* el))
{
    Sheet* s = new Sheet();
    s->order = o; s->quantity = quantity; s->outline = Flatten(el, n); s->index = (int)o->sheets.size();
    o->sheets.push_back(s);
    return s;
}
EXPORT(118, void, AddDefectToSheetRaw, (Sheet* s, int n, const Element* el)) { s->defects.push_back(Flatten(el, n)); }
EXPORT(102, void, AddExternalPolygonBoundaryToSheetRaw, (Sheet* s, int n, const Pt* pts)) { s->boundaries.push_back(FromPoints(pts, n)); }
EXPORT(46, void, SetSheetGaps, (Sheet* s, double l, double r, double b, double t)) { s->gl = l; s->gr = r; s->gb = b; s->gt = t; }
EXPORT(68, void, SetSheetPriority, (Sheet* s, int priority)) { s->priority = priority; }
EXPORT(301, void, SetSpecificSheetObjective, (Sheet* s, int objective)) { s->objective = objective; }

EXPORT(110, Part*, AddPartRaw, (Order* o, int quantity, int n, const Element* el))
{
    Part* p = new Part();
    p->order = o; p->quantity = quantity; p->outer.push_back(Flatten(el, n)); p->index = (int)o->parts.size();
    o->parts.push_back(p);
    return p;
}
EXPORT(112, void, AddHoleToPartRaw, (Part* p, int n, const Element* el)) { p->holes.push_back(Flatten(el, n)); }
EXPORT(114, void, AddExternalBoundaryToPartRaw, (Part* p, int n, const Element* el)) { p->outer.push_back(Flatten(el, n)); }
EXPORT(125, void, AddOpenCuttingPathToPartRaw, (Part* p, Pt origin, int n, const Element* el, double thickness))
{
    Poly q = Flatten(el, n);
    Box b; for (const Pt& v : q) b.add(v.x, v.y);
    if (b.valid()) {
        b.x0 -= thickness / 2; b.y0 -= thickness / 2; b.x1 += thickness / 2; b.y1 += thickness / 2;
        p->paths.push_back(BoxPoly(b));
    }
}
EXPORT(138, void, AddOptionalQuantityToPart, (Part* p, int optional)) { p->optional = optional; }
EXPORT(127, void, SetPartPriority, (Part* p, int priority)) { p->priority = priority; }
EXPORT(42, void, SetPartAuthorizations, (Part* p, int flip, int rotation, double step))
{
    p->has_general = true; p->flip_allowed = flip != 0; p->rotation_allowed = rotation != 0; p->rotation_step = step;
}
EXPORT(94, void, AddPartSpecificAuthorizations, (Part* p, int flip, double min_angle, double max_angle))
{
    double a = min_angle;
    do {
        p->specific.push_back({ flip ? 1 : 0, std::fmod(a, 360.0) });
        a += 90;
    } while (a < max_angle - 1e-9 && std::fmod(a, 360.0) != std::fmod(min_angle, 360.0));
}
EXPORT(167, void, SetPartCommonCutMode, (Part*, int)) {}

EXPORT(309, AssemblyGroup*, CreateAssemblyGroup, (Order* o, int quantity))
{
    AssemblyGroup* g = new AssemblyGroup{ o, quantity };
    o->groups.push_back(g);
    return g;
}
// The group's parts are nested as parts of their own: quantity per group times the group count.
EXPORT(311, Part*, AddAssemblyGroupPartRaw, (AssemblyGroup* g, int quantity, int n, const Element* el))
{
    return AddPartRaw(g->order, quantity * g->quantity, n, el);
}

EXPORT(52, Computation*, LaunchLocalComputation, (Order* o, double))
{
    Computation* c = new Computation();
    c->order = o;
    o->computations.push_back(c);
    Compute(c);
    return c;
}
EXPORT(48, int, WaitComputationTermination, (Computation* c)) { return c->status; }
EXPORT(34, Solution*, GetSolution, (Computation* c)) { return c->solution; }
EXPORT(26, int, GetNumberOfNestings, (Solution* s)) { return s ? (int)s->nestings.size() : 0; }
EXPORT(169, double, GetFillRatio, (Solution* s)) { return s ? s->fill : 0; }
EXPORT(22, Nesting*, GetNesting, (Solution* s, int i)) { return s->nestings.at(i); }
EXPORT(32, Sheet*, GetSheet, (Nesting* n)) { return n->sheet; }
EXPORT(18, int, GetMultiplicity, (Nesting*)) { return 1; }
EXPORT(159, int, GetNumberOfCommonCuts, (Nesting*)) { return 0; }
EXPORT(171, void, GetNestingDimensions, (Nesting* n, double* x, double* y)) { *x = n->width; *y = n->height; }
EXPORT(24, int, GetNumberOfNestedParts, (Nesting* n)) { return (int)n->parts.size(); }
EXPORT(20, void, GetNestedPart, (Nesting* n, int i, Part** part, double* x, double* y, int* flip, double* angle))
{
    const Placed& p = n->parts.at(i);
    *part = p.part; *x = p.x; *y = p.y; *flip = p.flip; *angle = p.angle;
}
// One torch: every part is in group 0, torch 0, at no distance.
EXPORT(185, void, GetPartTorchInfos, (Nesting*, int, int* group, int* torch, double* distance)) { *group = 0; *torch = 0; *distance = 0; }

EXPORT(92, const char*, GetMajorVersionRaw, ()) { return "1"; }
EXPORT(88, const char*, GetBuildVersionRaw, ()) { return "1.0 (stand-in)"; }

EXPORT(231, NoFitContext*, NewNoFitContext, (Order* o)) { return new NoFitContext{ o }; }
EXPORT(233, void, DeleteNoFitContext, (NoFitContext* c)) { delete c; }
EXPORT(319, NoFitNesting*, NewNoFitNesting, (Sheet* s)) { return new NoFitNesting{ s, {} }; }
EXPORT(323, void, DeleteNoFitNesting, (NoFitNesting* n)) { delete n; }
EXPORT(321, void, NoFitAddNestedPart, (NoFitNesting* n, Part* p, int flip, double theta, double x, double y))
{
    Box b = p->Bounds({ flip, theta });
    b.x0 += x; b.x1 += x; b.y0 += y; b.y1 += y;
    n->parts.push_back({ p, x, y, flip, theta, b });
}
// Where the part's origin may go, by boxes: the sheet's usable box less, for each nested part,
// the positions at which the boxes would come closer than the interpart gap.
EXPORT(325, NoFitGeometry*, GetNoFitPlacementMap, (NoFitContext* c, NoFitNesting* n, Part* p, int flip, double theta))
{
    NoFitGeometry* g = new NoFitGeometry();
    Box pb = p->Bounds({ flip, theta });
    Layout lay(n->sheet, c->order);
    Box sb = lay.frame.Map(lay.usable);
    Box free; free.add(sb.x0 - pb.x0, sb.y0 - pb.y0); free.add(sb.x1 - pb.x1, sb.y1 - pb.y1);
    if (sb.w() < pb.w() || sb.h() < pb.h()) return g;
    std::vector<Poly> polys = { BoxPoly(free) };
    double gap = c->order->gap;
    for (const Placed& q : n->parts) {
        Box h; h.add(q.box.x0 - gap - pb.x1, q.box.y0 - gap - pb.y1); h.add(q.box.x1 + gap - pb.x0, q.box.y1 + gap - pb.y0);
        Poly hole = BoxPoly(h);
        std::reverse(hole.begin(), hole.end());
        polys.push_back(hole);
    }
    g->polygons.push_back(polys);
    return g;
}
EXPORT(237, void, DeleteNoFitGeometry, (NoFitGeometry* g)) { delete g; }
EXPORT(239, int, NoFitGetNumberOfPolygons, (NoFitGeometry* g)) { return (int)g->polygons.size(); }
EXPORT(241, int, NoFitGetNumberOfHoles, (NoFitGeometry* g, int e)) { return (int)g->polygons.at(e).size() - 1; }
EXPORT(243, int, NoFitGetNumberOfPoints, (NoFitGeometry* g, int e, int i)) { return (int)g->polygons.at(e).at(i).size(); }
EXPORT(245, void, NoFitGetPoint, (NoFitGeometry* g, int e, int i, int k, double* x, double* y))
{
    const Pt& q = g->polygons.at(e).at(i).at(k);
    *x = q.x; *y = q.y;
}
