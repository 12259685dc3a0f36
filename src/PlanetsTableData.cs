/*
 * Serializable record holding one planet with its metal, colour and exaltation, plus a list for
 * each of those four columns.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlanetsTableData {

    public string planet;
    public string metal;
    public string color;
    public string exaltation;
    public List<string> planets;
    public List<string> metals;
    public List<string> colors;
    public List<string> exaltations;
}
