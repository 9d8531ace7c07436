// Stand-in of Revit's RevitAddInUtility (Revit is the CAD host and is not rebuilt): it lists one
// product for each Revit year folder present under CommonApplicationData\Autodesk\Revit\Addins.
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.RevitAddIns
{
    public class RevitProduct
    {
        public string Name { get; set; }

        public string InstallLocation { get; set; }
    }

    public class RevitProductUtility
    {
        public static List<RevitProduct> GetAllInstalledRevitProducts()
        {
            List<RevitProduct> products = new List<RevitProduct>();
            string addinsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Autodesk", "Revit", "Addins");
            if (!Directory.Exists(addinsPath))
            {
                return products;
            }
            foreach (string yearPath in Directory.GetDirectories(addinsPath))
            {
                string year = Path.GetFileName(yearPath);
                RevitProduct product = new RevitProduct();
                product.Name = "Autodesk Revit " + year + " - stand-in";
                product.InstallLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Autodesk", "Revit " + year);
                products.Add(product);
            }
            return products;
        }
    }
}
