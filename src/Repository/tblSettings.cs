/*
 * Plain data holder whose values are all strings apart from fldId, so fldSmtpPort must be parsed
 * by whoever needs a number.
 */
namespace Repository
{
    public class tblSettings
    {
        public int fldId { get; set; }
        public string fldEmailAdresse { get; set; }
        
        public string fldSmtp { get; set; }

        public string fldSmtpPort { get; set; }

        public string fldEmailPassword { get; set; }

        public string fldVersion { get; set; }

        public string fldArkivLogin { get; set; }

        public string fldArkivPwd { get; set; }

        public string fldFakturaTekst { get; set; }
    }
}
