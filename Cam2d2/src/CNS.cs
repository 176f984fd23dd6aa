/*
 * Binds a native nesting library through P/Invoke and exposes it as one static class. A launching
 * Order is created, sheets, parts and their options are attached to it, a computation is launched
 * on it, and the resulting Solution is read through its Nestings and nested parts. Each native
 * object crosses the boundary as a one-pointer struct handle that one call returns and later calls
 * take, so an Order must exist before any Sheet or Part can be added, and a Computation must exist
 * before a Solution can be read. Imports that need marshalling help are private Raw methods;
 * public wrappers supply array lengths, wrap strings in StringBuilder buffers or copy returned
 * character pointers.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

// CNS
public class CNS
{
  /// <summary>
  /// This must be a compile-time constant because attribute arguments are. The runtime looks the
  /// file up by this name on the first call to any import, so a missing library shows up only then,
  /// as a DllNotFoundException.
  /// </summary>
  const String dllname = "liblcns.dll";

  // extensive use of ordinals
  // this is to avoid problems when changing the generated dll file
  // the function name can't become mangled
  // since ordinal list is fixed, data won't change because we avoid problems in mangled names
  // since this is stored in the dll, it must also respect patterns required by p/invoke

  [DllImport(dllname, EntryPoint = "#38")] public static extern Order NewLaunchingOrder();
  /// <summary>
  /// The handle is taken by value, so every copy of the Order struct the caller still holds keeps
  /// the same pointer after this call; nothing here clears those copies.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#8")] public static extern void DeleteLaunchingOrder(Order order);
  [DllImport(dllname, EntryPoint = "#40")] public static extern void SetInterpartGap(Order order, double gap);
  [DllImport(dllname, EntryPoint = "#129")] public static extern void SetMultiplicityPreference(Order order, MultiplicityPreference multiplicity_preference);
  [DllImport(dllname, EntryPoint = "#86")] public static extern void SetOrigin(Order order, Origin origin);
  [DllImport(dllname, EntryPoint = "#79")] public static extern void SetObjective(Order order, Objective objective);
  [DllImport(dllname, EntryPoint = "#143")] public static extern void SetOffcutEvaluation(Order order, double min_dimension, double min_area, double usable_ratio);
  [DllImport(dllname, EntryPoint = "#289")] public static extern void SetStrictPrioritiesOnParts(Order order, bool enable);
  [DllImport(dllname, EntryPoint = "#467")] public static extern void SetPartIgnorePriority(Part part);
  [DllImport(dllname, EntryPoint = "#375")] public static extern void SetOriginPrioritiesOnParts(Order order, bool enable);
  /// <summary>
  /// This is private because the native side takes a character buffer. With no CharSet given, a
  /// StringBuilder is marshalled as a null-terminated ANSI buffer, and the public wrapper further
  /// down builds it from a String.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#10")] static extern void GenerateHtmlLaunchingOrderReportRaw(Order order, StringBuilder file_name);
  [DllImport(dllname, EntryPoint = "#14")] static extern void GenerateLaunchingOrderProblemRaw(Order order, StringBuilder file_name);

  /// <summary>
  /// The returned Sheet handle is what every sheet setter below takes, and it is also what GetSheet
  /// hands back for a nesting.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#6")] public static extern Sheet AddSheet(Order order, int quantity, double x, double y);
  /// <summary>
  /// The [In] array of blittable Element structs is passed as a pointer to its first element, so
  /// the native side depends on the separate count. The public wrapper sends the array's own
  /// Length, which keeps the count and the array in step.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#116")] static extern Sheet AddNonRectangularSheetRaw(Order order, int quantity, int nb_elements, [In] Element[] element_array);
  [DllImport(dllname, EntryPoint = "#118")] static extern void AddDefectToSheetRaw(Sheet sheet, int nb_points, [In] Element[] element_array);
  /// <summary>
  /// The origin Point is passed by value as two consecutive doubles, ahead of the element count and
  /// array.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#363")] static extern void AddOpenDefectPathToSheetRaw(Sheet sheet, Point origin, int nb_elements, [In] Element[] element_array, double thickness);
  [DllImport(dllname, EntryPoint = "#70")] static extern Sheet AddNonRectangularPolygonSheetRaw(Order order, int quantity, int nb_points, [In] Point[] point_array);
  [DllImport(dllname, EntryPoint = "#72")] static extern void AddPolygonDefectToSheetRaw(Sheet sheet, int nb_points, [In] Point[] point_array);
  [DllImport(dllname, EntryPoint = "#102")] static extern void AddExternalPolygonBoundaryToSheetRaw(Sheet sheet, int nb_points, [In] Point[] point_array);
  [DllImport(dllname, EntryPoint = "#120")] static extern void AddExternalBoundaryToSheetRaw(Sheet sheet, int nb_elments, [In] Element[] element_array);
  [DllImport(dllname, EntryPoint = "#46")] public static extern void SetSheetGaps(Sheet sheet, double left, double right, double bottom, double top);
  [DllImport(dllname, EntryPoint = "#367")] public static extern void SetNonRectangularSheetGaps(Sheet sheet, double left, double right, double bottom, double top, double irregular_border_gap);
  [DllImport(dllname, EntryPoint = "#68")] public static extern void SetSheetPriority(Sheet sheet, int priority);
  [DllImport(dllname, EntryPoint = "#98")] public static extern void SetSheetGrainDirection(Sheet sheet, GrainDirection grain_direction);
  [DllImport(dllname, EntryPoint = "#58")] static extern void SetSheetUserStringRaw(Sheet sheet, StringBuilder user_string);

  [DllImport(dllname, EntryPoint = "#110")] static extern Part AddPartRaw(Order order, int quantity, int nb_elements, [In] Element[] element_array);
  /// <summary>
  /// Each bool parameter in these imports uses the default P/Invoke layout, a 4-byte Win32 BOOL
  /// where any nonzero value means true. The native signatures therefore have to take an int-sized
  /// flag.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#42")] public static extern void SetPartAuthorizations(Part part, bool flip_allowed, bool rotation_alowed, double rotation_step);
  [DllImport(dllname, EntryPoint = "#127")] public static extern void SetPartPriority(Part part, int priority);
  [DllImport(dllname, EntryPoint = "#112")] static extern void AddHoleToPartRaw(Part part, int nb_elments, [In] Element[] element_array);
  [DllImport(dllname, EntryPoint = "#114")] static extern void AddExternalBoundaryToPartRaw(Part part, int nb_elments, [In] Element[] element_array);
  [DllImport(dllname, EntryPoint = "#125")] static extern void AddOpenCuttingPathToPartRaw(Part part, Point origin, int nb_elements, [In] Element[] element_array, double thickness);
  [DllImport(dllname, EntryPoint = "#4")] static extern Part AddPolygonPartRaw(Order order, int quantity, int nb_points, [In] Point[] point_array);
  [DllImport(dllname, EntryPoint = "#2")] static extern void AddPolygonHoleToPartRaw(Part part, int nb_points, [In] Point[] point_array);
  [DllImport(dllname, EntryPoint = "#104")] static extern void AddExternalPolygonBoundaryToPartRaw(Part part, int nb_points, [In] Point[] point_array);
  [DllImport(dllname, EntryPoint = "#135")] public static extern Part AddRectangularPart(Order order, int quantity, double x1, double y1, double x2, double y2);
  [DllImport(dllname, EntryPoint = "#131")] public static extern Part AddCircularPart(Order order, int quantity, double x, double y, double radius);
  [DllImport(dllname, EntryPoint = "#133")] public static extern void AddCircularHoleToPart(Part part, double x, double y, double radius);
  [DllImport(dllname, EntryPoint = "#137")] public static extern void AddRectangularHoleToPart(Part part, double x1, double y1, double x2, double y2);
  [DllImport(dllname, EntryPoint = "#261")] public static extern void AddCircularExternalBoundaryToPart(Part part, double x, double y, double radius);
  [DllImport(dllname, EntryPoint = "#263")] public static extern void AddRectangularExternalBoundaryToPart(Part part, double x1, double y1, double x2, double y2);
  [DllImport(dllname, EntryPoint = "#138")] public static extern void AddOptionalQuantityToPart(Part part, int optional_quantity);
  [DllImport(dllname, EntryPoint = "#145")] public static extern void SetFillLastNestingStrategy(Order order, bool fill_after_frontline);
  [DllImport(dllname, EntryPoint = "#94")] public static extern void AddPartSpecificAuthorizations(Part part, bool flip, double min_angle_in_degree, double max_angle_in_degree);
  [DllImport(dllname, EntryPoint = "#44")] static extern void SetPartUserStringRaw(Part part, StringBuilder user_string);

  /// <summary>
  /// The server and login strings travel as ANSI buffers like the file names. The public
  /// LaunchComputation wrapper wraps both strings.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#36")] static extern Computation LaunchComputationRaw(Order order, StringBuilder server_string, StringBuilder login, double time);
  /// <summary>
  /// The returned Computation handle is what the wait, status, terminate, cancel and GetSolution
  /// calls below take.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#52")] public static extern Computation LaunchLocalComputation(Order order, double time);
  /// <summary>
  /// The native int result is reinterpreted as Status without any check, so a value with no named
  /// member still arrives as a plain number in the enum.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#48")] public static extern Status WaitComputationTermination(Computation computation);
  [DllImport(dllname, EntryPoint = "#50")] public static extern Status WaitNextSolution(Computation computation);
  [DllImport(dllname, EntryPoint = "#16")] public static extern Status GetComputationStatus(Computation computation);
  [DllImport(dllname, EntryPoint = "#123")] public static extern Status TerminateComputation(Computation computation);
  [DllImport(dllname, EntryPoint = "#54")] public static extern Status CancelComputation(Computation computation);
  /// <summary>
  /// This call takes the Order itself rather than any one Computation handle.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#253")] public static extern void AsyncCancelAllComputationsAndDeleteLaunchingOrder(Order order);
  /// <summary>
  /// The Solution handle feeds GetNumberOfNestings, GetNesting, GetFillRatio and
  /// GenerateHtmlSolutionReport.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#34")] public static extern Solution GetSolution(Computation computation);
  [DllImport(dllname, EntryPoint = "#12")] static extern void GenerateHtmlSolutionReportRaw(Solution solution, StringBuilder file_name);
  [DllImport(dllname, EntryPoint = "#225")] static extern void GenerateDxfNestingRaw(Nesting nesting, StringBuilder file_name);
  [DllImport(dllname, EntryPoint = "#26")] public static extern int GetNumberOfNestings(Solution solution);
  [DllImport(dllname, EntryPoint = "#22")] public static extern Nesting GetNesting(Solution solution, int nesting_index);
  [DllImport(dllname, EntryPoint = "#18")] public static extern int GetMultiplicity(Nesting nesting);
  [DllImport(dllname, EntryPoint = "#32")] public static extern Sheet GetSheet(Nesting nesting);
  [DllImport(dllname, EntryPoint = "#24")] public static extern int GetNumberOfNestedParts(Nesting nesting);
  /// <summary>
  /// Results come back through ref parameters that the native side writes in place: the placed
  /// part's handle, its x and y, whether it is flipped, and its angle. The flip flag is a 4-byte
  /// BOOL on the native side.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#20")] public static extern void GetNestedPart(Nesting nesting, int nested_part_index, ref Part part, ref double x, ref double y, ref bool flip, ref double angle);
  /// <summary>
  /// The return type is declared as IntPtr rather than string so the marshaller doesn't try to free
  /// the native buffer after copying it. The wrapper makes the managed copy with PtrToStringAnsi.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#60")] static extern IntPtr GetSheetUserStringRaw(Sheet sheet);
  [DllImport(dllname, EntryPoint = "#28")] static extern IntPtr GetPartUserStringRaw(Part part);

  [DllImport(dllname, EntryPoint = "#77")] public static extern void UnLockLaunchingOrder(Order order, int unlock_key);
  [DllImport(dllname, EntryPoint = "#163")] static extern void UnLockLaunchingOrderSntlRaw(Order order, StringBuilder hasp_id, StringBuilder hasp_signature);
  [DllImport(dllname, EntryPoint = "#81")] public static extern void SetDefectGap(Sheet sheet, double defect_gap);
  [DllImport(dllname, EntryPoint = "#83")] public static extern void SetLocalMaximumThreads(Order order, int max_threads);
  [DllImport(dllname, EntryPoint = "#85")] public static extern void SetLocalMaximumIterations(Order order, int max_iterations);
  /// <summary>
  /// This call takes no handle at all, so its setting isn't tied to any one order.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#271")] public static extern void EnableMessageBoxAssert(bool enable);
  [DllImport(dllname, EntryPoint = "#149")] public static extern void SetCommonCutMode(Order order, bool enable, double common_cut_gap);
  [DllImport(dllname, EntryPoint = "#373")] public static extern void SetCommonCutDifferentPartMode(Order order, bool enable, double common_cut_gap);
  [DllImport(dllname, EntryPoint = "#167")] public static extern void SetPartCommonCutMode(Part part, bool enable);
  [DllImport(dllname, EntryPoint = "#395")] public static extern void SetCommonCutOnHoles(Order order, bool common_cut_on_holes_boundary);
  [DllImport(dllname, EntryPoint = "#151")] public static extern void SetCommonCutSafetyPreference(Order order, CommonCutSafetyPreference safety_preference);
  [DllImport(dllname, EntryPoint = "#153")] public static extern void SetCommonCutAuthorizations(Order order, double min_cutting_length, double max_regarding_ratio, CommonCutLeadin leadin, bool no_holes, bool only_bi_module);
  [DllImport(dllname, EntryPoint = "#425")] public static extern void SetCommonCutPerfectAlignment(Order order, bool enable);
  [DllImport(dllname, EntryPoint = "#155")] public static extern void SetCommonCutCuttingPreference(Order order, CommonCutCuttingPreference cutting_preference);
  [DllImport(dllname, EntryPoint = "#157")] public static extern void SetCommonCutObjective(Order order, double material_cost, double cutting_cost);
  [DllImport(dllname, EntryPoint = "#345")] public static extern void SetCommonCutMaxBlockSize(Order order, double max_block_size);
  [DllImport(dllname, EntryPoint = "#377")] public static extern void SetCommonCutMaxBlockSizeXY(Order order, double max_block_size_x, double max_block_size_y);
  [DllImport(dllname, EntryPoint = "#361")] public static extern void SetPartCommonCutMaxBlockSize(Part part, int max_number_of_parts_in_block);
  [DllImport(dllname, EntryPoint = "#451")] public static extern void SetCommonCutAdvancedQualityCheck(Part part, bool advanced_quality_check);
  [DllImport(dllname, EntryPoint = "#159")] public static extern int GetNumberOfCommonCuts(Nesting nesting);
  /// <summary>
  /// The common cut and its two neighbouring segments are written into caller-supplied Segment
  /// structs, along with the left and right indices, all through ref parameters.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#161")] public static extern void GetCommonCut(Nesting nesting, int common_cut_index, ref Segment common_cut, ref int left_index, ref Segment left, ref int right_index, ref Segment right);
  [DllImport(dllname, EntryPoint = "#169")] public static extern double GetFillRatio(Solution solution);
  [DllImport(dllname, EntryPoint = "#171")] public static extern void GetNestingDimensions(Nesting nesting, ref double x, ref double y);
  [DllImport(dllname, EntryPoint = "#193")] public static extern double GetNestingFillRatio(Nesting nesting);
  [DllImport(dllname, EntryPoint = "#181")] public static extern void SetExtraGapOnPart(Part part, double extra_gap);
  [DllImport(dllname, EntryPoint = "#175")] public static extern void SetMultiTorchMode(Order order, bool enable, int nb_torches, double min_torch_distance, double max_torch_distance, bool vertical_torches_alignment);
  [DllImport(dllname, EntryPoint = "#177")] public static extern void SetMultiTorchCuttingPreference(Order order, MultiTorchCuttingPreference cutting_preference, bool manual_torch_move);
  [DllImport(dllname, EntryPoint = "#391")] public static extern void SetMultiTorchCuttingPreferenceDistancePreference(Order order, MultiTorchCuttingPreference cutting_preference, MultiTorchDistancePreference distance_preference);
  /// <summary>
  /// In this call torches_can_move is a bool, which marshals as a 4-byte BOOL.
  /// SetDetailedMultiTorchObjective below takes the same flag as a plain int, and that has the same
  /// width.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#179")] public static extern void SetMultiTorchObjective(Order order, double material_cost, double cutting_time_cost, bool torches_can_move, double torch_moving_cost);
  [DllImport(dllname, EntryPoint = "#185")] public static extern void GetPartTorchInfos(Nesting nesting, int part_index, ref int group_number, ref int torch_number, ref double torch_distance);
  [DllImport(dllname, EntryPoint = "#183")] public static extern void SetFloatingMode(Order order, bool enable);
  [DllImport(dllname, EntryPoint = "#189")] public static extern void SetNoMixPreference(Order order, int max_number_of_active_parts);
  [DllImport(dllname, EntryPoint = "#465")] public static extern void SetStrictNoMixPreference(Order order, int max_number_of_active_parts);
  [DllImport(dllname, EntryPoint = "#469")] public static extern void SetPartIgnoreStrictNoMixPreference(Part part);
  [DllImport(dllname, EntryPoint = "#191")] public static extern void SetNoOrientationMixOnPart(Part part, OrientationMixOnPart orientation_mix);
  [DllImport(dllname, EntryPoint = "#187")] public static extern void SetDetailedMultiTorchObjective(Order order, double material_cost, double single_torch_cost_per_hour, double extra_torch_cost_per_hour, double mm_per_hour_machine_cutting_speed, int torches_can_move, double torch_moving_cost);
  [DllImport(dllname, EntryPoint = "#147")] public static extern void SetShearMode(Order order, bool shear);
  [DllImport(dllname, EntryPoint = "#411")] public static extern void SetShearRowMode(Order order, bool shear);
  [DllImport(dllname, EntryPoint = "#413")] public static extern void SetShearColumnMode(Order order, bool shear);
  [DllImport(dllname, EntryPoint = "#213")] public static extern void SetShearGap(Order order, double shear_gap);
  [DllImport(dllname, EntryPoint = "#447")] public static extern void SetShearMaxLength(Order order, double shear_max_length);
  [DllImport(dllname, EntryPoint = "#223")] public static extern void SetNoSheetMixPreference(Order order, int max_number_of_different_sheets);
  [DllImport(dllname, EntryPoint = "#173")] public static extern void SetSheetPrice(Sheet sheet, double price);
  [DllImport(dllname, EntryPoint = "#299")] public static extern void SetSpecificSheetOrigin(Sheet sheet, Origin origin);
  [DllImport(dllname, EntryPoint = "#301")] public static extern void SetSpecificSheetObjective(Sheet sheet, Objective objective);
  [DllImport(dllname, EntryPoint = "#305")] public static extern void SetShearRepulseFromBorders(Order order, bool enable_repulse);
  /// <summary>
  /// The placement arguments follow the same order as the outputs of GetNestedPart: part, x, y,
  /// flip, then angle, here named in degrees.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#307")] public static extern void AddDefectFromNestedPart(Sheet sheet, Part part, double x, double y, bool part_flip, double part_angle_degree);
  [DllImport(dllname, EntryPoint = "#313")] public static extern void SetOriginPackingMode(Order order, bool enable);
  [DllImport(dllname, EntryPoint = "#317")] public static extern void SetEvaluateIntermediateNestingsAsLast(Order order, bool fill_after_frontline);
  /// <summary>
  /// StopMode values are sent as their explicit ints 0, 1 and 2.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#140")] public static extern void SetAutomaticStop(Order order, StopMode stop);
  [DllImport(dllname, EntryPoint = "#29")] public static extern Part GetPartWithBadGeometry(Computation computation);

  /// <summary>
  /// Like the user-string getters, these version imports return a raw pointer that the public
  /// wrappers copy with PtrToStringAnsi.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#92")] static extern IntPtr GetMajorVersionRaw();
  [DllImport(dllname, EntryPoint = "#409")] static extern IntPtr GetBuildVersionNumberRaw();
  [DllImport(dllname, EntryPoint = "#90")] static extern IntPtr GetBuildDateRaw();
  [DllImport(dllname, EntryPoint = "#88")] static extern IntPtr GetBuildVersionRaw();
  [DllImport(dllname, EntryPoint = "#165")] public static extern Computation LaunchLimitedLocalComputation(Order order);
  [DllImport(dllname, EntryPoint = "#259")] public static extern void SetPipeMode(Order order, bool enable, double gap, double common_cut_gap, bool enable_border_common_cut, double border_gap);
  /// <summary>
  /// The AssemblyGroup handle from this call is what AddAssemblyGroupPart takes to add parts
  /// counted per group.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#309")] public static extern AssemblyGroup CreateAssemblyGroup(Order order, int group_quantity);
  [DllImport(dllname, EntryPoint = "#311")] static extern Part AddAssemblyGroupPartRaw(AssemblyGroup group, int quantity_in_one_group, int nb_elements, [In] Element[] element_array);
  [DllImport(dllname, EntryPoint = "#393")] public static extern void SetAllowAssemblyGroupOnAdjacentSheets(Order order, bool enable);

  /// <summary>
  /// The NoFit calls hang off this context. Maps, placement maps, remnants and unions all take it,
  /// and DeleteNoFitContext releases it.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#231")] public static extern NoFitContext NewNoFitContext(Order order);
  [DllImport(dllname, EntryPoint = "#233")] public static extern void DeleteNoFitContext(NoFitContext context);
  /// <summary>
  /// Unlike the launching-order calls, the NoFit calls pass flip as an int rather than a bool.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#235")] public static extern NoFitGeometry GetNoFitMap(NoFitContext context, Part part1, int flip1, double theta1, Part part2, int flip2, double theta2);
  /// <summary>
  /// A NoFitNesting is built from a Sheet and then filled one part at a time through
  /// NoFitAddNestedPart, each part with its flip, theta and position.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#319")] public static extern NoFitNesting NewNoFitNesting(Sheet sheet);
  [DllImport(dllname, EntryPoint = "#323")] public static extern void DeleteNoFitNesting(NoFitNesting nesting);
  [DllImport(dllname, EntryPoint = "#321")] public static extern void NoFitAddNestedPart(NoFitNesting nesting, Part part, int flip, double theta, double x, double y);
  [DllImport(dllname, EntryPoint = "#325")] public static extern NoFitGeometry GetNoFitPlacementMap(NoFitContext context, NoFitNesting nesting, Part part, int flip, double theta);
  [DllImport(dllname, EntryPoint = "#389")] public static extern NoFitGeometry GetApproximatedRemnant(NoFitContext context, NoFitNesting nesting, double cutting_radius, double offset_radius);
  /// <summary>
  /// This releases geometry handles returned by GetNoFitMap, GetNoFitPlacementMap,
  /// GetApproximatedRemnant and GetBooleanUnion.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#237")] public static extern void DeleteNoFitGeometry(NoFitGeometry geometry);
  /// <summary>
  /// Geometry is read through three nested counts: polygons, then NoFitGetNumberOfHoles for a given
  /// external_number, then NoFitGetNumberOfPoints for an external_number and internal_number pair.
  /// NoFitGetPoint then takes the same two indices plus a point index.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#239")] public static extern int NoFitGetNumberOfPolygons(NoFitGeometry geometry);
  [DllImport(dllname, EntryPoint = "#241")] public static extern int NoFitGetNumberOfHoles(NoFitGeometry geometry, int external_number);
  [DllImport(dllname, EntryPoint = "#243")] public static extern int NoFitGetNumberOfPoints(NoFitGeometry geometry, int external_number, int internal_number);
  /// <summary>
  /// Each point's coordinates are written into the caller's x and y through ref.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#245")] public static extern void NoFitGetPoint(NoFitGeometry geometry, int external_number, int internal_number, int point_number, ref double x, ref double y);
  [DllImport(dllname, EntryPoint = "#327")] static extern void NoFitGenerateSvgNestingRaw(NoFitContext context, NoFitNesting nesting, StringBuilder filename);
  [DllImport(dllname, EntryPoint = "#329")] static extern void NoFitGenerateSvgGeometryRaw(NoFitGeometry geometry, StringBuilder filename);
  [DllImport(dllname, EntryPoint = "#341")] public static extern void NoFitSetMaximumComplexity(NoFitContext context, int max_complexity);
  /// <summary>
  /// The five arrays are parallel. Entry i of flips, thetas, xs and ys describes parts[i], and each
  /// array is pinned for the duration of the call.
  /// </summary>
  [DllImport(dllname, EntryPoint = "#457")] static extern NoFitGeometry GetBooleanUnionRaw(NoFitContext context, int number_of_parts, [In] Part[] parts, [In] int [] flips, [In] double[] thetas, [In] double[] xs, [In] double[] ys);

  /// <summary>
  /// Each handle wraps a single IntPtr with sequential layout, so it marshals exactly like a bare
  /// pointer. The Order field is private, so outside code can only obtain one from
  /// NewLaunchingOrder; default(Order) holds a zero pointer.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)] public struct Order { IntPtr order; }
  /// <summary>
  /// Sheet and Part expose their pointer publicly, unlike the other handles, so code outside this
  /// class can read or compare the raw value.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)] public struct Sheet { public IntPtr sheet; }
  [StructLayout(LayoutKind.Sequential)] public struct Part { public IntPtr part; }
  [StructLayout(LayoutKind.Sequential)] public struct Computation { IntPtr computation; }
  [StructLayout(LayoutKind.Sequential)] public struct Solution { IntPtr solution; }
  [StructLayout(LayoutKind.Sequential)] public struct Nesting { IntPtr nesting; }
  /// <summary>
  /// Four doubles in declaration order, 32 bytes, matching the segment layout the native
  /// GetCommonCut writes into.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)] public struct Segment
  {
    public double x_origin;
    public double y_origin;
    public double x_extremity;
    public double y_extremity;
  }
  /// <summary>
  /// Two doubles, 16 bytes, so a Point[] is passed as a plain packed coordinate array.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)] public struct Point
  {
    public double x;
    public double y;
  }
  /// <summary>
  /// Three doubles, 24 bytes per element, laid out in declaration order. The whole array is
  /// blittable and passed without copying field by field.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)] public struct Element
  {
    public double x;
    public double y;
    public double left_deflection;
  }
  /// <summary>
  /// These NoFit handles are opaque in the same way as Order: a private pointer that only the
  /// native calls create.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)] public struct NoFitContext { IntPtr noFitContext; }
  [StructLayout(LayoutKind.Sequential)] public struct NoFitGeometry { IntPtr noFitGeometry; }
  [StructLayout(LayoutKind.Sequential)] public struct NoFitNesting { IntPtr noFitNesting; }
  [StructLayout(LayoutKind.Sequential)] public struct AssemblyGroup { IntPtr assemblygroup; }

  /// <summary>
  /// Enum members are passed as their underlying int, so these implicit values 0 to 5 must keep
  /// this order to match the native side.
  /// </summary>
  public enum Objective
  {
    MinimizeXThenY,
    MinimizeArea,
    MinimizeYThenX,
    IntelligentMininizeX,
    NoReusableOffcut,
    IntelligentMinimizeY
  }
  public enum Origin
  {
    BottomLeft, TopLeft, BottomRight, TopRight
  }
  public enum GrainDirection
  {
    Horizontal,
    Vertical
  }
  public enum MultiTorchCuttingPreference
  {
    /// <summary>
    /// Numbering starts at 1, so default(MultiTorchCuttingPreference), which is 0, is not one of
    /// the named members.
    /// </summary>
    TorchWeakCuttingPreference = 1,
    TorchAverageCuttingPreference = 2,
    TorchStrongCuttingPreference = 3
  }
  public enum MultiTorchDistancePreference
  {
    TorchDistanceAutomatic = 0,
    TorchDistanceFewChanges = 1,
    TorchDistanceManual = 2
  }
  public enum MultiplicityPreference
  {
    No, Little, Normal, Strong, Aggressive,
    /// <summary>
    /// These are aliases, not new values: PreferNoMultiplicity equals No (0) and PreferMultiplicity
    /// equals Normal (2).
    /// </summary>
    PreferNoMultiplicity = No, PreferMultiplicity = Normal
  }
  public enum CommonCutSafetyPreference
  {
    Restricted, Safe, Strong, Aggressive
  }
  public enum CommonCutLeadin
  {
    Free, LinearTangential, LinearSeparating
  }
  public enum CommonCutCuttingPreference
  {
    Material, Weak, Average, Strong
  }
  public enum Status
  {
    Ok = 0,
    BadPartGeometry = 1,
    TooComplexProblem = 2,
    CantContactSever = 3,
    CantGetSolution = 4,
    /// <summary>
    /// The numbering jumps from 4 to 9, so the values 5 to 8 have no name here.
    /// </summary>
    PendingComputation = 9,
    IntermediateResult = 10,
    NotAvailable = 11,
    CancelledComputation = 12,
    TerminatedComputation = 13,
    BadSheetGeometry = 14,
    BadSheetPrices = 15,
    BadCommonCutGaps = 16,
    PhysicalKeyNotFound = 17,
    IncompatibleFeatures = 18
  }
  public enum StopMode
  {
    DoNotStop = 0,
    StopSlow = 1,
    StopFast = 2
  }
  public enum OrientationMixOnPart
  {
    FreeMixOnPart = 0,
    SingleOrientationAndRot180MixOnPart = 1,
    SingleOrientationMixOnPart = 2
  }

  /// <summary>
  /// Turns each UTF-16 code unit into its decimal value, with values separated by single spaces.
  /// For example, "Ab" becomes "65 98". An empty string yields an empty result, and a surrogate
  /// pair yields two numbers. The output holds only digits and spaces, so it passes unchanged
  /// through the ANSI marshalling of the user-string setters whatever the original characters were.
  /// </summary>
  static String EncodeString(String s)
  {
    StringBuilder ss = new StringBuilder();
    bool first = true;
    foreach (char c in s)
    {
      // Convert.ToInt32 on a char gives its code unit, which is 0 to 65535.
      int i = Convert.ToInt32(c);
      if (!first)
      {
        // The first flag puts a separator only between values, so the output has no leading or
        // trailing space.
        ss.Append(' ');
      }
      ss.Append(i);
      first = false;
    }
    return ss.ToString();
  }

  /// <summary>
  /// Reverses EncodeString: "65 98" becomes "Ab". A token that is not an integer throws
  /// FormatException, and a number above 65535 throws OverflowException from Convert.ToChar. The
  /// input must not be null, since Split is called on it directly.
  /// </summary>
  static String DecodeString(String s)
  {
    StringBuilder ss = new StringBuilder();
    // RemoveEmptyEntries makes repeated or leading spaces harmless, and an empty input produces no
    // tokens and so an empty result.
    string[] tab = s.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
    foreach (string c in tab)
    {
      char cc = Convert.ToChar(Convert.ToInt32(c));
      ss.Append(cc);
    }
    return ss.ToString();
  }

  /// <summary>
  /// Each string-taking wrapper builds a fresh StringBuilder from the String, so the caller's
  /// string is never handed to the native side directly.
  /// </summary>
  public static void GenerateHtmlLaunchingOrderReport(Order order, String file_name)
  {
    GenerateHtmlLaunchingOrderReportRaw(order, new StringBuilder(file_name));
  }
  public static void GenerateLaunchingOrderProblem(Order order, String file_name)
  {
    GenerateLaunchingOrderProblemRaw(order, new StringBuilder(file_name));
  }

  /// <summary>
  /// The element count is taken from element_array.Length. A null array therefore throws before any
  /// native call, and an empty array sends a count of zero.
  /// </summary>
  public static Sheet AddNonRectangularSheet(Order order, int quantity, [In] Element[] element_array)
  {
    return AddNonRectangularSheetRaw(order, quantity, element_array.Length, element_array);
  }
  public static void AddDefectToSheet(Sheet sheet, [In] Element[] element_array)
  {
    AddDefectToSheetRaw(sheet, element_array.Length, element_array);
  }
  public static void AddOpenDefectPathToSheet(Sheet sheet, Point origin, [In] Element[] element_array, double thickness)
  {
    AddOpenDefectPathToSheetRaw(sheet, origin, element_array.Length, element_array, thickness);
  }
  public static Sheet AddNonRectangularPolygonSheet(Order order, int quantity, [In] Point[] point_array)
  {
    return AddNonRectangularPolygonSheetRaw(order, quantity, point_array.Length, point_array);
  }
  public static void AddPolygonDefectToSheet(Sheet sheet, [In] Point[] point_array)
  {
    AddPolygonDefectToSheetRaw(sheet, point_array.Length, point_array);
  }
  public static void AddExternalPolygonBoundaryToSheet(Sheet sheet, [In] Point[] point_array)
  {
    AddExternalPolygonBoundaryToSheetRaw(sheet, point_array.Length, point_array);
  }
  public static void AddExternalBoundaryToSheet(Sheet sheet, [In] Element[] element_array)
  {
    AddExternalBoundaryToSheetRaw(sheet, element_array.Length, element_array);
  }
  /// <summary>
  /// The string is encoded into decimal code units before marshalling, and GetSheetUserString
  /// decodes it again. Native code therefore stores the encoded form, not the text itself.
  /// </summary>
  public static void SetSheetUserString(Sheet sheet, String user_string)
  {
    SetSheetUserStringRaw(sheet, new StringBuilder(EncodeString(user_string)));
  }

  public static Part AddPart(Order order, int quantity, [In] Element[] element_array)
  {
    return AddPartRaw(order, quantity, element_array.Length, element_array);
  }
  public static void AddHoleToPart(Part part, [In] Element[] element_array)
  {
    AddHoleToPartRaw(part, element_array.Length, element_array);
  }
  public static void AddExternalBoundaryToPart(Part part, [In] Element[] element_array)
  {
    AddExternalBoundaryToPartRaw(part, element_array.Length, element_array);
  }
  public static void AddOpenCuttingPathToPart(Part part, Point origin, [In] Element[] element_array, double thickness)
  {
    AddOpenCuttingPathToPartRaw(part, origin, element_array.Length, element_array, thickness);
  }
  public static Part AddPolygonPart(Order order, int quantity, [In] Point[] point_array)
  {
    return AddPolygonPartRaw(order, quantity, point_array.Length, point_array);
  }
  public static void AddPolygonHoleToPart(Part part, [In] Point[] point_array)
  {
    AddPolygonHoleToPartRaw(part, point_array.Length, point_array);
  }
  public static void AddExternalPolygonBoundaryToPart(Part part, int quantity, [In] Point[] point_array)
  {
    AddExternalPolygonBoundaryToPartRaw(part, point_array.Length, point_array);
  }
  public static void SetPartUserString(Part part, String user_string)
  {
    SetPartUserStringRaw(part, new StringBuilder(EncodeString(user_string)));
  }

  public static Computation LaunchComputation(Order order, String server_string, String login, double time)
  {
    return LaunchComputationRaw(order, new StringBuilder(server_string), new StringBuilder(login), time);
  }
  public static void GenerateHtmlSolutionReport(Solution solution, String file_name)
  {
    GenerateHtmlSolutionReportRaw(solution, new StringBuilder(file_name));
  }
  public static void GenerateDxfNesting(CNS.Nesting nesting, String file_name)
  {
    GenerateDxfNestingRaw(nesting, new StringBuilder(file_name));
  }
  /// <summary>
  /// The native pointer is copied into a managed string and then decoded. If the native side
  /// returns a null pointer, PtrToStringAnsi yields null, which DecodeString cannot accept.
  /// </summary>
  public static String GetSheetUserString(Sheet sheet)
  {
    return DecodeString(Marshal.PtrToStringAnsi(GetSheetUserStringRaw(sheet)));
  }
  public static String GetPartUserString(Part part)
  {
    return DecodeString(Marshal.PtrToStringAnsi(GetPartUserStringRaw(part)));
  }

  public static void UnLockLaunchingOrderSntl(Order order, String hasp_id, String hasp_signature)
  {
    UnLockLaunchingOrderSntlRaw(order, new StringBuilder(hasp_id), new StringBuilder(hasp_signature));
  }

  /// <summary>
  /// These four wrappers only copy the native ANSI text into managed strings; the copies do not
  /// decode anything.
  /// </summary>
  public static string GetMajorVersion()
  {
    return Marshal.PtrToStringAnsi(GetMajorVersionRaw());
  }
  public static string GetBuildVersionNumber()
  {
    return Marshal.PtrToStringAnsi(GetBuildVersionNumberRaw());
  }
  public static string GetBuildDate()
  {
    return Marshal.PtrToStringAnsi(GetBuildDateRaw());
  }
  public static string GetBuildVersion()
  {
    return Marshal.PtrToStringAnsi(GetBuildVersionRaw());
  }
  /// <summary>
  /// As with AddPart, the element count comes from the array's Length. The returned Part belongs to
  /// the given assembly group.
  /// </summary>
  public static Part AddAssemblyGroupPart(AssemblyGroup group, int quantity_in_one_group, [In] Element[] element_array)
  {
    return AddAssemblyGroupPartRaw(group, quantity_in_one_group, element_array.Length, element_array);
  }

  public static void NoFitGenerateSvgNesting(NoFitContext context, NoFitNesting nesting, String filename)
  {
    NoFitGenerateSvgNestingRaw(context, nesting, new StringBuilder(filename));
  }

  public static void NoFitGenerateSvgGeometry(NoFitGeometry geometry, String filename)
  {
    NoFitGenerateSvgGeometryRaw(geometry, new StringBuilder(filename));
  }

  public static NoFitGeometry GetBooleanUnion(NoFitContext context, int number_of_parts,
                                              [In] Part[] parts, [In] int[] flips, [In] double[] thetas,
                                              [In] double[] xs, [In] double[] ys)
  {
    // The count sent to native code is parts.Length. Flips, thetas, xs and ys are read in parallel
    // for that many entries, so each needs at least as many elements as parts. The returned
    // geometry is released with DeleteNoFitGeometry.
    return GetBooleanUnionRaw(context, parts.Length, parts, flips, thetas, xs, ys);
  }


}
