namespace DALVEREX.DORROTRA.CAD
{
    public enum ProjDataKey { EC_Center, EC_Center_x, EC_Center_y, EC_Radius, EE_End, EE_MajorRadius, EE_MinorRadius, EE_Rotation, EE_Start }
}
