
/*
 * Two row types carry an endpoint, entity and record count, each deriving a color string:
 * downloads are red only at zero records, uploads are green only once sent.
 */
namespace ZenroRix;
public class ListDownload
{
    public string EndPoint { get; set; }
    public string Entidade { get; set; }
    public int Registros { get; set; }
    public string flag_cor
    {
        get
        {
            string _ret = "Green";
            try
            {
                if (Registros == 0)
                    _ret = "Red";
            }
            catch (Exception) { }

            return _ret;
        }
        // Assigned values are discarded, so the color always follows Registros.
        set { }
    }
}

public class ListUpload
{
    public string EndPoint { get; set; }
    public string Entidade { get; set; }
    public int Registros { get; set; }
    public bool lSend { get; set; }
    public string flag_cor
    {
        get
        {
            string _ret = "red";
            try
            {
                if (lSend)
                    _ret = "green";
            }
            catch (Exception) { }

            return _ret;
        }
        // Assigned values are discarded here too; these color names are lowercase, unlike
        // ListDownload's.
        set { }
    }
}
