// Stand-in: the employee, advance and leave request lists, with the stored masters and employee each record names joined in.
using System.Text.Json.Nodes;

namespace NORDADEX.Server
{
    public static class EmployeeRoutes
    {
        public static void MapEmployeeRoutes(this WebApplication app)
        {
            app.MapGet("api/EmpDetails/GetListAsync", (Store store) => Join(store, "EmpDetails",
                ("CategoryMaster", "CategoryId", "CategoryMaster"), ("DepartmentMaster", "DepartmentId", "DepartmentMaster"),
                ("DesignationMaster", "DesignationId", "DesignationMaster"), ("BatchMaster", "BatchId", "BatchMaster")));

            app.MapGet("api/EmployeeAdvance/GetListAsync", (Store store) => Join(store, "EmployeeAdvance",
                ("LevelMaster", "LevelId", "LevelMaster"), ("EmployeeDetails", "EmpDetailId", "EmpDetails")));

            app.MapGet("api/AdvancePayment/GetListAsync", (Store store) => Join(store, "AdvancePayment",
                ("LevelMaster", "LevelId", "LevelMaster"), ("EmployeeDetails", "EmpDetailId", "EmpDetails")));

            app.MapGet("api/LeaveRequest/GetListAsync", (Store store) => Join(store, "LeaveRequest",
                ("EmpDetails", "EmpDetailId", "EmpDetails")));
        }

        // Each record of the table with, under each given name, the stored record of the other table its id field names (null if none).
        private static List<JsonObject> Join(Store store, string table, params (string Name, string IdField, string Table)[] joins)
        {
            var records = store.List(table);
            foreach (var (name, idField, other) in joins)
            {
                var others = store.List(other);
                foreach (var record in records)
                    record[name] = others.FirstOrDefault(o => Store.IdOf(o) == Store.Number(record, idField) && Store.IdOf(o) > 0)?.DeepClone();
            }
            return records;
        }
    }
}
