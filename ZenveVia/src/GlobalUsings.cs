// The drivers build on CalulateWeight, CharTranslateUtil and Log of CalculateWeightScale without
// naming its namespace.
global using CalculateWeightScale;
