// The drivers call CharTranslateUtil of CalculateWeightScale without naming its namespace.
global using CalculateWeightScale;
