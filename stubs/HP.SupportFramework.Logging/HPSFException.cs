// Stand-in for HPSFException of HP Support Framework (HP.SupportFramework.Logging.dll), which no registry serves;
// written from ZalmeRa's calls through DynamicInvoke. ReportExceptionData appends the report to
// HPSFExceptions.log in the temp folder.
namespace HP.SupportFramework.Logging
{
    using System;
    using System.IO;

    public class HPSFException
    {
        public enum SeverityLevel
        {
            Severe
        }

        public enum ExceptionType
        {
            Error
        }

        private readonly SeverityLevel severity;
        private readonly ExceptionType type;
        private readonly Exception exception;

        public HPSFException(SeverityLevel severity, ExceptionType type, Exception exception)
        {
            this.severity = severity;
            this.type = type;
            this.exception = exception;
        }

        public void ReportExceptionData()
        {
            File.AppendAllText(Path.Combine(Path.GetTempPath(), "HPSFExceptions.log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + severity + " " + type + " " + exception.GetType().FullName + ": " + exception.Message + Environment.NewLine);
        }
    }
}
