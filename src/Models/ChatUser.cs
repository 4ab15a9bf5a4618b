
/*
 * Pairs a numeric user id with a login string.
 */
namespace ZenroRix.Models;

public class ChatUser
{    
    public int id_usuario { get; set; }
    public string login { get; set; }

}
