namespace DALVEREX.DORROTRA { public enum EditShapeAction { DropDead=0, Insert, CreateImage } }
namespace DORROTRA.ParamShape { public enum EditShapeAction { DropDead=0, Insert, CreateImage } }
