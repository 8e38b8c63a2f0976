namespace NORDADEX.Shared.DTO
{
    // One printed layout of a report: the settings page lists them under their report's radio group.
    public class ReportStyles
    {
        public string ReportPath { get; set; }
    }

    public class CommonStyles
    {
        public string TemplateId { get; set; }
    }

    public class ShowReport
    {
        public string RadioButtonName { get; set; }
        public List<ReportStyles> ReportStyles { get; set; } = new();
    }

    public class CommonContent
    {
        public string RadioButtonName { get; set; }
        public List<CommonStyles> CommonStyles { get; set; } = new();
    }
}
