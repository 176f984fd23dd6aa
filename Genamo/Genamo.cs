namespace DALVEREX.Genamo { }
