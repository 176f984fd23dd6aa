using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using System.IO;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Serialization;
using Newtonsoft.Json;



namespace DALVEREX.DORROTRA.CAD
{
    internal enum BoolType { Union = 0, Subtract = 1, XOR = 2, Intersect = 3, Winding = 4 }
    public enum ArrayFormResultEnum { Cancel, DeltaX, DeltaY, Delta, Area, Center, AngleToFill, AngleBetween, Base, OK, SpacingBetween }

    public enum HatchFormResultEnum { Cancel, Angle, Distance, Select, Pick, OK }

    public enum DimAngleMode { Auto, Horizontal, Vertical, Aligned, Rotated }


    public enum EnumeratedFontType { Truetype, GFN, SHX, TTF = Truetype }
    public enum HatchStyle { Solid, Diagonal, Cross, Texture, Contour, Pattern }

    public interface IOffsettable
    {
        bool Offset(List<Entity> result, double dist, OffsetGapMode mode, Point2d pickpoint, Point2d sidepoint);
    }

    public enum OffsetGapMode { Extend, Round, Chamfer }

    public enum TextJustify { Left, Right, Center, Bottom = 0, Top = 1 }

}

namespace DALVEREX.DORROTRA.RPTools
{
    public delegate void RPToolButtonExecuteEventHandler(Object sender, EventArgs e);
}

namespace DALVEREX.DORROTRA.DB.Internal
{
    public enum ErrorCode
    {
        OK = (int)(0), /* Successful result */
        /* beginning-of-error-codes */
        ERROR = (int)(1), /* SQL error or missing database */
        INTERNAL = (int)(2), /* Internal logic error in SQLite */
        PERM = (int)(3), /* Access permission denied */
        ABORT = (int)(4), /* Callback routine requested an abort */
        BUSY = (int)(5), /* The database file is locked */
        LOCKED = (int)(6), /* A table in the database is locked */
        NOMEM = (int)(7), /* A malloc() failed */
        READONLY = (int)(8), /* Attempt to write a readonly database */
        INTERRUPT = (int)(9), /* Operation terminated by sqlite3_interrupt()*/
        IOERR = (int)(10), /* Some kind of disk I/O error occurred */
        CORRUPT = (int)(11), /* The database disk image is malformed */
        NOTFOUND = (int)(12), /* Unknown opcode in sqlite3_file_control() */
        FULL = (int)(13), /* Insertion failed because database is full */
        CANTOPEN = (int)(14), /* Unable to open the database file */
        PROTOCOL = (int)(15), /* Database lock protocol error */
        EMPTY = (int)(16), /* Database is empty */
        SCHEMA = (int)(17), /* The database schema changed */
        TOOBIG = (int)(18), /* String or BLOB exceeds size limit */
        CONSTRAINT = (int)(19), /* Abort due to constraint violation */
        MISMATCH = (int)(20), /* Data type mismatch */
        MISUSE = (int)(21), /* Library used incorrectly */
        NOLFS = (int)(22), /* Uses OS features not supported on host */
        AUTH = (int)(23), /* Authorization denied */
        ROW = (int)(100), /* sqlite3_step() has another row ready */
        DONE = (int)(101), /* sqlite3_step() has finished executing */
    }
}


namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    [Flags]
    public enum SvgCollectFlags { BoundingBox = 1, Path = 2 };

    public enum SvgPathCommand { MoveTo, LineTo, CubicTo, QuadricTo, Close }
    public enum SvgGradientMode { Linear, Radial };
    public enum UnitDirection { Any, Horizontal, Vertical }
}

namespace DALVEREX.DORROTRA.Nest2
{
    enum EdgePairType { StartStartLeft, StartStartRight, StartEndLeft, StartEndRight, EndStartLeft, EndStartRight, EndEndLeft, EndEndRight, Parallell, OnA, OnB, None };
    public enum PairType3 { MinBox, MaxOverlap, MinLength, BestOverlap, X, Row };
}

namespace DALVEREX.DORROTRA.Nest3
{
    enum EdgePairType { StartStartLeft, StartStartRight, StartEndLeft, StartEndRight, EndStartLeft, EndStartRight, EndEndLeft, EndEndRight, Parallell,  OnA, OnB, None };
}

namespace DALVEREX.Nest
{
    public enum NestDirection { Horizontal, Vertical, Auto };
    public enum NestMethod { CG, Adjacent, Grid, Single };
    public enum MultipleToolType { Value, Variable, Equal }      // Types of multiple mode
    public enum PairType { MinBox, MaxOverlap, MinLength, CGDist, X, Y, MinWaste, Staggered, BestOverlap };
    public enum StartCorner { BottomLeft, BottomRight, TopRight, TopLeft, Any }

    public delegate bool NFPSProgress();
    public delegate bool NestProgress(NestPart prt, int qty);
}

namespace NestCNSMelbelia
{
    #region Nest Distribution structures enum's
    public enum StartCornerEnum { BottomLeft = 0, TopLeft, BottomRight, TopRight, byMachine };
    public enum GrainEnum { None = 0, Horizontal, Verical };
    public enum MirrorPartEnum { byPart = 0, Yes, No };
    public enum ObjectiveEnum { Automatic = 0, Horizontal, Vertical, Corner };
    public enum MultiTorchMode {  Constant = 0,  Dynamic };

    public enum RotSteps { [CustomDescription("Automatic")] Auto, [CustomDescription("None")] None, [System.ComponentModel.Description("180")] R180, [System.ComponentModel.Description("90")] R90, [System.ComponentModel.Description("45")] R45, [CustomDescription("User")] RUser};
    public enum PriorityEnum { [CustomDescription("None")] None = 6, [CustomDescription("Highest")] Highest = 1, [CustomDescription("High")] High , [CustomDescription("Normal")] Normal, [CustomDescription("Low")] Low, [CustomDescription("Lowest")] Lowest };


    #endregion
}

namespace DALVEREX.DORROTRA.Organizer
{
    public enum CustomField { Integer, Real, Text, List, Date };
}

namespace DALVEREX.DORROTRA.LicenseSystem
{
    enum MyLicenseModule { None, Standard, Advanced };
    enum MyLicenseType { None, Local, Temp, Trial };
}

namespace DALVEREX.DORROTRA
{
    public enum UnitType
    {
        None = 0,
        DefaultLinearUnits = 100,
        Millimeter = 101,
        Centimeter = 102,
        Decimeter = 103,
        Meter = 104,
        Inch = 105,
        Foot = 106,
        MilliInch = 107,
        Millisecond = 200,
        Second = 201,
        Minute = 202,
        Hour = 203,
        SquareMillimeter = 300,
        SquareCentimeter = 301,
        SquareDecimeter = 302,
        SquareMeter = 303,
        SquareInch = 304,
        SquareFoot = 305,
        SquareMilliInches = 306,
        CubicMillimeter = 400,
        CubicCentimeter = 401,
        CubicDecimeter = 402,
        CubicMeter = 403,
        CubicInch = 404,
        CubicFoot = 405,
        Liter = 406,
        Gallon = 407,
        DefaultAngularUnits = 500,
        DegreesCCW = 501,
        DegreesCW = 502,
        RadiansCCW = 503,
        RadiansCW = 504,
        GradiansCCW = 505,
        GradiansCW = 506,
        MillimeterPerSquareSecond = 600,
        CentimeterPerSquareSecond = 601,
        DecimeterPerSquareSecond = 602,
        MeterPerSquareSecond = 603,
        InchPerSquareSecond = 604,
        FootPerSquareSecond = 605,
        Joule = 700,
        Calory = 701,
        WattHour = 702,
        KiloWattHour = 703,
        WattSecond = 704,
        NewtonMeter = 705,
        Watt = 800,
        KiloWatt = 801,
        MegaWatt = 802,
        HorsePower = 803,
        Pascal = 900,
        Bar = 901,
        KiloBar = 902,
        NewtonPerSquareMeter = 903,
        PoundsPerSquareInch = 904,
        KiloPoundsPerSquareInch = 905,
        Celcius = 1000,
        Farenheit = 1001,
        Kelvin = 1002,
        Rankine = 1003,
        Reaumur = 1004,
        KiloGram = 1100,
        Gram = 1101,
        USPound = 1110,
        Ounce = 1120
    }
    public delegate UnitType UnitTypeDelegate();

    public enum UnitlessDrawingUnits
    {
        Imperial = 1,
        ScaleToInch = 1,
        Metric = 2,
        NoScaling = 2,
        Ask = 3,
        AsUnits=4
    }

    [Flags]
    public enum ViewportOptions
    {
        None,
        RightMenuPan
    }

    [Flags]
    public enum UpdateGFXMode {SoftOverlay, Overlay , SoftRedraw, Redraw}

}

namespace DALVEREX.DORROTRA.ChangeLogService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="https://changelog.example/webservices/", ConfigurationName="ServiceReference1.ChangeLogSoap")]
    public interface ChangeLogSoap
    {
        [System.ServiceModel.OperationContractAttribute(Action="https://changelog.example/webservices/ReadCommandLog", ReplyAction="*")]
        DALVEREX.DORROTRA.ChangeLogService.ReadCommandLogResponse ReadCommandLog(DALVEREX.DORROTRA.ChangeLogService.ReadCommandLogRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://changelog.example/webservices/ReadCommandLog", ReplyAction="*")]
        System.Threading.Tasks.Task<DALVEREX.DORROTRA.ChangeLogService.ReadCommandLogResponse> ReadCommandLogAsync(DALVEREX.DORROTRA.ChangeLogService.ReadCommandLogRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://changelog.example/webservices/ReadDatabase", ReplyAction="*")]
        DALVEREX.DORROTRA.ChangeLogService.ReadDatabaseResponse ReadDatabase(DALVEREX.DORROTRA.ChangeLogService.ReadDatabaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://changelog.example/webservices/ReadDatabase", ReplyAction="*")]
        System.Threading.Tasks.Task<DALVEREX.DORROTRA.ChangeLogService.ReadDatabaseResponse> ReadDatabaseAsync(DALVEREX.DORROTRA.ChangeLogService.ReadDatabaseRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "https://changelog.example/webservices/ReadDatabaseSub", ReplyAction = "*")]
        DALVEREX.DORROTRA.ChangeLogService.ReadDatabaseSubResponse ReadDatabaseSub(DALVEREX.DORROTRA.ChangeLogService.ReadDatabaseSubRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="https://changelog.example/webservices/ReadDatabaseSub", ReplyAction="*")]
        System.Threading.Tasks.Task<DALVEREX.DORROTRA.ChangeLogService.ReadDatabaseSubResponse> ReadDatabaseSubAsync(DALVEREX.DORROTRA.ChangeLogService.ReadDatabaseSubRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://changelog.example/webservices/ReadLTF", ReplyAction="*")]
        DALVEREX.DORROTRA.ChangeLogService.ReadLTFResponse ReadLTF(DALVEREX.DORROTRA.ChangeLogService.ReadLTFRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://changelog.example/webservices/ReadLTF", ReplyAction="*")]
        System.Threading.Tasks.Task<DALVEREX.DORROTRA.ChangeLogService.ReadLTFResponse> ReadLTFAsync(DALVEREX.DORROTRA.ChangeLogService.ReadLTFRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://changelog.example/webservices/WriteDatabase", ReplyAction="*")]
        DALVEREX.DORROTRA.ChangeLogService.WriteDatabaseResponse WriteDatabase(DALVEREX.DORROTRA.ChangeLogService.WriteDatabaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://changelog.example/webservices/WriteDatabase", ReplyAction="*")]
        System.Threading.Tasks.Task<DALVEREX.DORROTRA.ChangeLogService.WriteDatabaseResponse> WriteDatabaseAsync(DALVEREX.DORROTRA.ChangeLogService.WriteDatabaseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://changelog.example/webservices/WriteDatabaseList", ReplyAction="*")]
        DALVEREX.DORROTRA.ChangeLogService.WriteDatabaseListResponse WriteDatabaseList(DALVEREX.DORROTRA.ChangeLogService.WriteDatabaseListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://changelog.example/webservices/WriteDatabaseList", ReplyAction="*")]
        System.Threading.Tasks.Task<DALVEREX.DORROTRA.ChangeLogService.WriteDatabaseListResponse> WriteDatabaseListAsync(DALVEREX.DORROTRA.ChangeLogService.WriteDatabaseListRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "https://changelog.example/webservices/LastID", ReplyAction = "*")]
        DALVEREX.DORROTRA.ChangeLogService.LastIDResponse LastID(DALVEREX.DORROTRA.ChangeLogService.LastIDRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "https://changelog.example/webservices/LastID", ReplyAction = "*")]
        System.Threading.Tasks.Task<DALVEREX.DORROTRA.ChangeLogService.LastIDResponse> LastIDAsync(DALVEREX.DORROTRA.ChangeLogService.LastIDRequest request);
    }
}
namespace TrajectoryCalculator
{
    /// <summary>
    /// Describes a bit field of values that control CNC routines
    /// </summary>
    [Flags]
    public enum CNCParserAxes
    {
        None = 0,
        XAxis = 1 << 0,
        YAxis = 1 << 1,
        ZAxis = 1 << 2,
        AAxis = 1 << 3,
        BAxis = 1 << 4,
        CAxis = 1 << 5,
        DAxis = 1 << 6,
        EAxis = 1 << 7,
    }
}
