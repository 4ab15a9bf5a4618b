/*
 * Carries sign-in data: tenant, e-mail, password, type, a hash and its expiry time, with the
 * strings nullable until filled.
 */
using System;

namespace ZenroRix.Models
{
    public class Auth
    {
        public string? TenantId { get; set; }
        public string? Email { get; set; }
        public string? Senha { get; set; }
        public string? Tipo { get; set; }
        public string? Hash { get; set; }
        public DateTime Expiracao { get; set; }
    }
}
