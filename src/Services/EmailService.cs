/*
 * Sends an HTML e-mail with optional PDF attachments over SMTP. SendEmail gets the tenant from
 * Funcoes.GetAmbiente and reads that company's server settings from EMPRESA through DataService.
 * It then builds a MIME message, adds one fixed extra recipient, connects, authenticates when
 * configured, and sends. It returns a success text or the exception message instead of throwing,
 * so callers must check the returned string.
 */
using Microsoft.Extensions.Configuration;
using MimeKit;
using MailKit.Net.Smtp;

using ZenroRix.Services;
using ZenroRix.Aplicacao;
using ZenroRix.Models;

using System.Data;


namespace ZenroRix.Services
{
    public class EmailService
    {
        public static async Task<string> SendEmail(string To, string Subject, string Body, string sFile)
        {
            string ret = "";

            try
            {

                DataService db = new DataService();
                TenantService _tenant = Aplicacao.Funcoes.GetAmbiente();

                String smtp_server = "";
                int smtp_port = 0;
                bool smtp_ssl = false;
                bool smtp_auth = false;
                String smtp_user = "";
                string smtp_pass = "";

                // If several rows match, the last row's values win. If none match, the defaults
                // stay (empty server, port 0), and the send then fails with its error text
                // returned.
                DataTable dtTemp1 = await db.Query($"SELECT SMTP_SERVER, SMTP_PORT, SMTP_AUTH, SMTP_SSL, SMTP_USER, SMTP_PASS, SMTP_TIMEOUT FROM EMPRESA WHERE ID_EMPRESA = '{_tenant.EMP.emp_id}'");
                foreach (DataRow drRow in dtTemp1.Rows)
                {
                    smtp_server = Aplicacao.Funcoes.Get_Str(drRow["SMTP_SERVER"]);
                    smtp_port = Aplicacao.Funcoes.Get_Int(drRow["SMTP_PORT"]);
                    // SSL and authentication are on only for an exact "S".
                    smtp_ssl = Aplicacao.Funcoes.Get_Str(drRow["SMTP_SSL"]) == "S";
                    smtp_auth = Aplicacao.Funcoes.Get_Str(drRow["SMTP_AUTH"]) == "S";
                    smtp_user = Aplicacao.Funcoes.Get_Str(drRow["SMTP_USER"]);
                    smtp_pass = Aplicacao.Funcoes.Get_Str(drRow["SMTP_PASS"]);
                }
                dtTemp1.Dispose();

                // The extra address is appended after a separator, so even an empty To yields one
                // real recipient: "" becomes ";" plus that address, and the empty piece is
                // skipped.
                To += ";arquivo@empresa.example";

                using MimeMessage mimeMessage = new MimeMessage();
                // The sender address is the SMTP user even when authentication is off; the display
                // name is the company name in upper case.
                mimeMessage.From.Add(new MailboxAddress(_tenant.EMP.emp_nome.ToUpper(), smtp_user));

                // Doubled or trailing separators leave empty pieces, and those are skipped. Each
                // address doubles as its own display name and is not trimmed.
                foreach (string emailaddress in To.Split(";"))
                {
                    if (!(emailaddress == ""))
                        mimeMessage.To.Add(new MailboxAddress(emailaddress, emailaddress));
                }

                mimeMessage.Subject = Subject;

                // The HTML body goes first inside multipart/mixed, ahead of any attachments.
                var bodyMime = new TextPart("html")
                {
                    Text = Body
                };

                var multipart = new Multipart("mixed");
                multipart.Add(bodyMime);

                // sFile is also ';'-separated. Empty or missing paths are skipped without error,
                // and each kept file is attached as application/pdf whatever its real type.
                if (!(sFile == string.Empty))
                {
                    foreach (string emailaddress in sFile.Split(";"))
                    {
                        if ((!(emailaddress == "")) && (File.Exists(emailaddress)))
                        {
                            MimePart x_att = new MimePart("application", "pdf")
                            {
                                Content = new MimeContent(File.OpenRead(emailaddress), ContentEncoding.Default),
                                ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                                ContentTransferEncoding = ContentEncoding.Base64,
                                FileName = Path.GetFileName(emailaddress)
                            };

                            multipart.Add(x_att);
                        }
                    }
                }

                mimeMessage.Body = multipart;

                using (var client = new SmtpClient())
                {
                    // smtp_ssl selects StartTls, which upgrades a plain connection after
                    // connecting. Otherwise Auto lets MailKit choose the TLS mode from the port.
                    if (smtp_ssl)
                    {
                        client.Connect(smtp_server, smtp_port, MailKit.Security.SecureSocketOptions.StartTls);
                    }
                    else
                    {
                        client.Connect(smtp_server, smtp_port, MailKit.Security.SecureSocketOptions.Auto);
                    }

                    if (smtp_auth)
                    {
                        client.Authenticate(smtp_user, smtp_pass);
                    }

                    client.Send(mimeMessage);
                    client.Disconnect(true);
                }

                // Callers get this exact text on success. Any exception from the database, a file
                // or SMTP returns e.Message instead.
                ret = "OK EMAIL ENVIADO COM SUCESSO";

            }
            catch (Exception e)
            {
                ret = e.Message;
            }

            return ret;
        }
    }
}
