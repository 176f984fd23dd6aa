/* Stand-in for the native nesting engine liblcns.dll that 001_Cam2d2/src/CNS.cs imports by
 * ordinal. It keeps the launching order (sheets with their quantity and gaps, parts with their
 * quantity, outline and rotation rights) and nests by shelves: each part copy, taken largest
 * first, is placed by its bounding box (turned 90 degrees where the part may rotate and that makes
 * it lower) left to right in rows from the sheet's bottom-left corner, keeping the interpart gap;
 * a full sheet opens the next one. Each used sheet is one nesting of multiplicity 1. Every export
 * carries the ordinal name the C# side asks for ("#38" ...), so no mapping file is needed.
 * Defects, common cuts, multi-torch and no-fit geometry are accepted and not computed. */
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <math.h>

#define EXPORT(ord) __asm__("\"#" #ord "\"") __attribute__((visibility("default")))

typedef struct { double x, y, bulge; } Element;
typedef struct { double x, y; } Point;
typedef struct { double x0, y0, x1, y1; } Segment;

typedef struct { double minx, miny, maxx, maxy; } Box;

typedef struct PartT { int quantity; Box box; int rotation; int has_box; char *user; } PartT;
typedef struct SheetT { int quantity; double w, h; double gl, gr, gb, gt; int priority; char *user; Box box; } SheetT;
typedef struct { PartT *part; double x, y, angle; } Placed;
typedef struct { SheetT *sheet; Placed *placed; int n, cap; double usedw, usedh; } NestingT;
typedef struct OrderT {
    double gap;
    PartT **parts; int nparts;
    SheetT **sheets; int nsheets;
    NestingT **nestings; int nnestings;
    double placed_area, sheet_area;
} OrderT;

static void box_add(Box *b, int *has, double x, double y)
{
    if (!*has) { b->minx = b->maxx = x; b->miny = b->maxy = y; *has = 1; return; }
    if (x < b->minx) b->minx = x; if (x > b->maxx) b->maxx = x;
    if (y < b->miny) b->miny = y; if (y > b->maxy) b->maxy = y;
}

/* Bounding box of a closed outline of vertices with the bulge of the edge leaving each. */
static void box_elements(Box *b, int *has, int n, const Element *e)
{
    for (int i = 0; i < n; i++) {
        const Element *a = &e[i], *c = &e[(i + 1) % n];
        box_add(b, has, a->x, a->y);
        if (fabs(a->bulge) > 1e-12) {
            /* sample the arc: angle 4*atan(bulge), chord from a to c */
            double th = 4 * atan(a->bulge), dx = c->x - a->x, dy = c->y - a->y;
            double chord = sqrt(dx * dx + dy * dy);
            if (chord < 1e-12) continue;
            double r = chord / (2 * sin(th / 2));
            double mx = (a->x + c->x) / 2, my = (a->y + c->y) / 2;
            double h = r * cos(th / 2);
            double cx = mx - dy / chord * h, cy = my + dx / chord * h;
            double a0 = atan2(a->y - cy, a->x - cx);
            for (int k = 1; k < 32; k++) {
                double t = a0 + th * k / 32;
                box_add(b, has, cx + fabs(r) * cos(t), cy + fabs(r) * sin(t));
            }
        }
    }
}

static char *dupstr(const char *s) { char *d = malloc(strlen(s) + 1); strcpy(d, s); return d; }

OrderT *NewLaunchingOrder(void) EXPORT(38);
OrderT *NewLaunchingOrder(void) { return calloc(1, sizeof(OrderT)); }

void DeleteLaunchingOrder(OrderT *o) EXPORT(8);
void DeleteLaunchingOrder(OrderT *o)
{
    if (!o) return;
    for (int i = 0; i < o->nparts; i++) { free(o->parts[i]->user); free(o->parts[i]); }
    for (int i = 0; i < o->nsheets; i++) { free(o->sheets[i]->user); free(o->sheets[i]); }
    for (int i = 0; i < o->nnestings; i++) { free(o->nestings[i]->placed); free(o->nestings[i]); }
    free(o->parts); free(o->sheets); free(o->nestings); free(o);
}

void SetInterpartGap(OrderT *o, double gap) EXPORT(40);
void SetInterpartGap(OrderT *o, double gap) { o->gap = gap; }

static SheetT *new_sheet(OrderT *o, int quantity)
{
    SheetT *s = calloc(1, sizeof(SheetT));
    s->quantity = quantity; s->user = dupstr("");
    o->sheets = realloc(o->sheets, sizeof(SheetT *) * (o->nsheets + 1));
    o->sheets[o->nsheets++] = s;
    return s;
}

SheetT *AddSheet(OrderT *o, int quantity, double x, double y) EXPORT(6);
SheetT *AddSheet(OrderT *o, int quantity, double x, double y)
{
    SheetT *s = new_sheet(o, quantity);
    s->box.maxx = x; s->box.maxy = y;
    return s;
}

SheetT *AddNonRectangularSheetRaw(OrderT *o, int quantity, int n, const Element *e) EXPORT(116);
SheetT *AddNonRectangularSheetRaw(OrderT *o, int quantity, int n, const Element *e)
{
    SheetT *s = new_sheet(o, quantity);
    int has = 0;
    box_elements(&s->box, &has, n, e);
    return s;
}

void AddExternalPolygonBoundaryToSheetRaw(SheetT *s, int n, const Point *p) EXPORT(102);
void AddExternalPolygonBoundaryToSheetRaw(SheetT *s, int n, const Point *p)
{
    int has = 0; Box b;
    for (int i = 0; i < n; i++) box_add(&b, &has, p[i].x, p[i].y);
    if (has) s->box = b;
}

void AddDefectToSheetRaw(SheetT *s, int n, const Element *e) EXPORT(118);
void AddDefectToSheetRaw(SheetT *s, int n, const Element *e) { }

void SetSheetGaps(SheetT *s, double l, double r, double b, double t) EXPORT(46);
void SetSheetGaps(SheetT *s, double l, double r, double b, double t) { s->gl = l; s->gr = r; s->gb = b; s->gt = t; }

void SetSheetPriority(SheetT *s, int priority) EXPORT(68);
void SetSheetPriority(SheetT *s, int priority) { s->priority = priority; }

static PartT *new_part(OrderT *o, int quantity)
{
    PartT *p = calloc(1, sizeof(PartT));
    p->quantity = quantity; p->rotation = 1; p->user = dupstr("");
    o->parts = realloc(o->parts, sizeof(PartT *) * (o->nparts + 1));
    o->parts[o->nparts++] = p;
    return p;
}

PartT *AddPartRaw(OrderT *o, int quantity, int n, const Element *e) EXPORT(110);
PartT *AddPartRaw(OrderT *o, int quantity, int n, const Element *e)
{
    PartT *p = new_part(o, quantity);
    box_elements(&p->box, &p->has_box, n, e);
    return p;
}

void AddHoleToPartRaw(PartT *p, int n, const Element *e) EXPORT(112);
void AddHoleToPartRaw(PartT *p, int n, const Element *e) { }

void AddExternalBoundaryToPartRaw(PartT *p, int n, const Element *e) EXPORT(114);
void AddExternalBoundaryToPartRaw(PartT *p, int n, const Element *e) { box_elements(&p->box, &p->has_box, n, e); }

void AddOpenCuttingPathToPartRaw(PartT *p, Point origin, int n, const Element *e, double thickness) EXPORT(125);
void AddOpenCuttingPathToPartRaw(PartT *p, Point origin, int n, const Element *e, double thickness) { }

void SetPartAuthorizations(PartT *p, int flip, int rotation, double step) EXPORT(42);
void SetPartAuthorizations(PartT *p, int flip, int rotation, double step) { p->rotation = rotation && (step == 0 || fmod(step, 90) == 0); }

void AddPartSpecificAuthorizations(PartT *p, int flip, double min_deg, double max_deg) EXPORT(94);
void AddPartSpecificAuthorizations(PartT *p, int flip, double min_deg, double max_deg) { }

void SetPartPriority(PartT *p, int priority) EXPORT(127);
void SetPartPriority(PartT *p, int priority) { }

void AddOptionalQuantityToPart(PartT *p, int q) EXPORT(138);
void AddOptionalQuantityToPart(PartT *p, int q) { }

void SetPartCommonCutMode(PartT *p, int enable) EXPORT(167);
void SetPartCommonCutMode(PartT *p, int enable) { }

/* Order settings this engine accepts and does not use. */
void SetMultiplicityPreference(OrderT *o, int v) EXPORT(129);
void SetMultiplicityPreference(OrderT *o, int v) { }
void SetOrigin(OrderT *o, int v) EXPORT(86);
void SetOrigin(OrderT *o, int v) { }
void SetObjective(OrderT *o, int v) EXPORT(79);
void SetObjective(OrderT *o, int v) { }
void SetSpecificSheetObjective(SheetT *s, int v) EXPORT(301);
void SetSpecificSheetObjective(SheetT *s, int v) { }
void SetFillLastNestingStrategy(OrderT *o, int v) EXPORT(145);
void SetFillLastNestingStrategy(OrderT *o, int v) { }
void SetMultiTorchMode(OrderT *o, int enable, int n, double dmin, double dmax, int vertical) EXPORT(175);
void SetMultiTorchMode(OrderT *o, int enable, int n, double dmin, double dmax, int vertical) { }
void SetMultiTorchCuttingPreference(OrderT *o, int pref, int manual) EXPORT(177);
void SetMultiTorchCuttingPreference(OrderT *o, int pref, int manual) { }
void SetMultiTorchObjective(OrderT *o, double m, double c, int move, double mc) EXPORT(179);
void SetMultiTorchObjective(OrderT *o, double m, double c, int move, double mc) { }
/* The engine vendor's unlock: this engine has nothing to unlock. */
void UnLockLaunchingOrder(OrderT *o, int key) EXPORT(77);
void UnLockLaunchingOrder(OrderT *o, int key) { }

/* Writes the order as text: the sheets and parts with their boxes. */
void GenerateLaunchingOrderProblemRaw(OrderT *o, const char *file) EXPORT(14);
void GenerateLaunchingOrderProblemRaw(OrderT *o, const char *file)
{
    FILE *f = fopen(file, "w");
    if (!f) return;
    fprintf(f, "gap %g\n", o->gap);
    for (int i = 0; i < o->nsheets; i++) {
        SheetT *s = o->sheets[i];
        fprintf(f, "sheet %d quantity %d box %g %g %g %g\n", i, s->quantity, s->box.minx, s->box.miny, s->box.maxx, s->box.maxy);
    }
    for (int i = 0; i < o->nparts; i++) {
        PartT *p = o->parts[i];
        fprintf(f, "part %d quantity %d box %g %g %g %g rotation %d\n", i, p->quantity, p->box.minx, p->box.miny, p->box.maxx, p->box.maxy, p->rotation);
    }
    fclose(f);
}

typedef struct { PartT *part; double area; } Copy;
static int by_area(const void *a, const void *b)
{
    double d = ((const Copy *)b)->area - ((const Copy *)a)->area;
    return d > 0 ? 1 : d < 0 ? -1 : 0;
}

static void place(NestingT *n, PartT *p, double x, double y, double angle)
{
    if (n->n == n->cap) { n->cap = n->cap ? 2 * n->cap : 16; n->placed = realloc(n->placed, sizeof(Placed) * n->cap); }
    n->placed[n->n].part = p; n->placed[n->n].x = x; n->placed[n->n].y = y; n->placed[n->n].angle = angle;
    n->n++;
}

/* Shelf packing of every part copy over the sheets in order. */
static void compute(OrderT *o)
{
    int total = 0;
    for (int i = 0; i < o->nparts; i++) if (o->parts[i]->has_box) total += o->parts[i]->quantity;
    Copy *copies = malloc(sizeof(Copy) * (total ? total : 1));
    int k = 0;
    for (int i = 0; i < o->nparts; i++) {
        PartT *p = o->parts[i];
        if (!p->has_box) continue;
        for (int q = 0; q < p->quantity; q++) {
            copies[k].part = p;
            copies[k].area = (p->box.maxx - p->box.minx) * (p->box.maxy - p->box.miny);
            k++;
        }
    }
    qsort(copies, total, sizeof(Copy), by_area);
    int next = 0;
    for (int si = 0; si < o->nsheets && next < total; si++) {
        SheetT *s = o->sheets[si];
        for (int sq = 0; sq < s->quantity && next < total; sq++) {
            double x0 = s->box.minx + s->gl, y0 = s->box.miny + s->gb;
            double x1 = s->box.maxx - s->gr, y1 = s->box.maxy - s->gt;
            NestingT *n = calloc(1, sizeof(NestingT));
            n->sheet = s;
            double cx = x0, cy = y0, rowh = 0;
            int placed_here = 0;
            for (int c = next; c < total; c++) {
                PartT *p = copies[c].part;
                double w = p->box.maxx - p->box.minx, h = p->box.maxy - p->box.miny;
                int turn = p->rotation && h > w && h <= x1 - x0 && w <= y1 - y0;
                double pw = turn ? h : w, ph = turn ? w : h;
                if (cx + pw > x1 + 1e-9) { cx = x0; cy += rowh + o->gap; rowh = 0; }
                if (cx + pw > x1 + 1e-9 || cy + ph > y1 + 1e-9) continue;
                /* position of the part's origin: rotate by 0 or 90 degrees, then bring the box corner to (cx, cy) */
                if (turn) place(n, p, cx + p->box.maxy, cy - p->box.minx, 90);
                else place(n, p, cx - p->box.minx, cy - p->box.miny, 0);
                if (cx + pw > n->usedw) n->usedw = cx + pw;
                if (cy + ph > n->usedh) n->usedh = cy + ph;
                o->placed_area += w * h;
                cx += pw + o->gap;
                if (ph > rowh) rowh = ph;
                /* move the placed copy to the front of the unplaced ones */
                Copy t = copies[c]; memmove(&copies[next + 1], &copies[next], sizeof(Copy) * (c - next)); copies[next] = t;
                next++; placed_here++;
            }
            if (!placed_here) { free(n); break; }
            n->usedw -= s->box.minx; n->usedh -= s->box.miny;
            o->sheet_area += (s->box.maxx - s->box.minx) * (s->box.maxy - s->box.miny);
            o->nestings = realloc(o->nestings, sizeof(NestingT *) * (o->nnestings + 1));
            o->nestings[o->nnestings++] = n;
        }
    }
    free(copies);
}

/* A computation and its solution are the order itself, computed at launch. */
OrderT *LaunchLocalComputation(OrderT *o, double time) EXPORT(52);
OrderT *LaunchLocalComputation(OrderT *o, double time) { if (!o->nnestings) compute(o); return o; }

int WaitComputationTermination(OrderT *o) EXPORT(48);
int WaitComputationTermination(OrderT *o) { return 0; }

OrderT *GetSolution(OrderT *o) EXPORT(34);
OrderT *GetSolution(OrderT *o) { return o; }

int GetNumberOfNestings(OrderT *o) EXPORT(26);
int GetNumberOfNestings(OrderT *o) { return o->nnestings; }

double GetFillRatio(OrderT *o) EXPORT(169);
double GetFillRatio(OrderT *o) { return o->sheet_area > 0 ? o->placed_area / o->sheet_area : 0; }

NestingT *GetNesting(OrderT *o, int i) EXPORT(22);
NestingT *GetNesting(OrderT *o, int i) { return i >= 0 && i < o->nnestings ? o->nestings[i] : NULL; }

int GetMultiplicity(NestingT *n) EXPORT(18);
int GetMultiplicity(NestingT *n) { return 1; }

SheetT *GetSheet(NestingT *n) EXPORT(32);
SheetT *GetSheet(NestingT *n) { return n->sheet; }

int GetNumberOfNestedParts(NestingT *n) EXPORT(24);
int GetNumberOfNestedParts(NestingT *n) { return n->n; }

void GetNestedPart(NestingT *n, int i, PartT **part, double *x, double *y, int *flip, double *angle) EXPORT(20);
void GetNestedPart(NestingT *n, int i, PartT **part, double *x, double *y, int *flip, double *angle)
{
    *part = n->placed[i].part; *x = n->placed[i].x; *y = n->placed[i].y; *flip = 0; *angle = n->placed[i].angle;
}

void GetNestingDimensions(NestingT *n, double *w, double *h) EXPORT(171);
void GetNestingDimensions(NestingT *n, double *w, double *h) { *w = n->usedw; *h = n->usedh; }

int GetNumberOfCommonCuts(NestingT *n) EXPORT(159);
int GetNumberOfCommonCuts(NestingT *n) { return 0; }

void GetPartTorchInfos(NestingT *n, int i, int *group, int *torch, double *distance) EXPORT(185);
void GetPartTorchInfos(NestingT *n, int i, int *group, int *torch, double *distance) { *group = 0; *torch = 1; *distance = 0; }

const char *GetMajorVersionRaw(void) EXPORT(92);
const char *GetMajorVersionRaw(void) { return "stand-in"; }
const char *GetBuildVersionRaw(void) EXPORT(88);
const char *GetBuildVersionRaw(void) { return "1"; }

/* Assembly groups: a group adds its parts to the order like AddPart. */
OrderT *CreateAssemblyGroup(OrderT *o, int quantity) EXPORT(309);
OrderT *CreateAssemblyGroup(OrderT *o, int quantity) { return o; }
PartT *AddAssemblyGroupPartRaw(OrderT *o, int quantity, int n, const Element *e) EXPORT(311);
PartT *AddAssemblyGroupPartRaw(OrderT *o, int quantity, int n, const Element *e) { return AddPartRaw(o, quantity, n, e); }

/* No-fit geometry is not computed: every map is empty. */
void *NewNoFitContext(OrderT *o) EXPORT(231);
void *NewNoFitContext(OrderT *o) { return o; }
void DeleteNoFitContext(void *c) EXPORT(233);
void DeleteNoFitContext(void *c) { }
void *NewNoFitNesting(SheetT *s) EXPORT(319);
void *NewNoFitNesting(SheetT *s) { return s; }
void DeleteNoFitNesting(void *n) EXPORT(323);
void DeleteNoFitNesting(void *n) { }
void NoFitAddNestedPart(void *n, PartT *p, int flip, double theta, double x, double y) EXPORT(321);
void NoFitAddNestedPart(void *n, PartT *p, int flip, double theta, double x, double y) { }
void *GetNoFitPlacementMap(void *c, void *n, PartT *p, int flip, double theta) EXPORT(325);
void *GetNoFitPlacementMap(void *c, void *n, PartT *p, int flip, double theta) { return c; }
void DeleteNoFitGeometry(void *g) EXPORT(237);
void DeleteNoFitGeometry(void *g) { }
int NoFitGetNumberOfPolygons(void *g) EXPORT(239);
int NoFitGetNumberOfPolygons(void *g) { return 0; }
int NoFitGetNumberOfHoles(void *g, int e) EXPORT(241);
int NoFitGetNumberOfHoles(void *g, int e) { return 0; }
int NoFitGetNumberOfPoints(void *g, int e, int i) EXPORT(243);
int NoFitGetNumberOfPoints(void *g, int e, int i) { return 0; }
void NoFitGetPoint(void *g, int e, int i, int p, double *x, double *y) EXPORT(245);
void NoFitGetPoint(void *g, int e, int i, int p, double *x, double *y) { *x = *y = 0; }
