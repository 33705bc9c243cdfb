using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using HarmonyLib;

namespace ExcelAddIn1.Tests
{
    /// <summary>
    /// Mono's System.Data.DataSetExtensions throws PlatformNotSupportedException from
    /// EnumerableRowCollection.AsDataView(), which .NET Framework has. Under Mono this gives it a
    /// view of a copy of the selected rows (same columns; an empty selection gives an empty view),
    /// enough for the callers that read the view back with ToTable().
    /// </summary>
    public static class MonoDataView
    {
        private static bool patched;

        public static void Patch()
        {
            if (patched || System.Type.GetType("Mono.Runtime") == null)
                return;
            patched = true;
            MethodInfo asDataView = typeof(DataTableExtensions).GetMethods()
                .Single(m => m.Name == "AsDataView" && m.IsGenericMethod).MakeGenericMethod(typeof(DataRow));
            new Harmony("tests.mono.asdataview").Patch(asDataView,
                prefix: new HarmonyMethod(typeof(MonoDataView).GetMethod("Prefix", BindingFlags.NonPublic | BindingFlags.Static)));
        }

        private static bool Prefix(EnumerableRowCollection<DataRow> source, ref DataView __result)
        {
            var table = (DataTable)typeof(EnumerableRowCollection<DataRow>)
                .GetField("_table", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(source);
            DataTable copy = table.Clone();
            foreach (DataRow row in source)
                copy.ImportRow(row);
            __result = copy.DefaultView;
            return false;
        }
    }
}
