/*
 * Holds one client's login session: its credentials, address and session token. The token is the
 * encrypted user, password and a random nonnegative number, and it is valid only for a fixed time
 * after the object is built. UpdateHostName fills the host name by a reverse lookup of UserIp.
 */
using ARM.Properties;
using Common;
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace ARM
{
    public class UserInfo
    {
        private DateTime _sessionStart;
        /// <summary>
        /// The session is measured from construction only, since CheckToken never extends it; a
        /// check at 14.9 minutes passes and one at 15 minutes fails.
        /// </summary>
        private int SESSION_MINUTES_LENGTH=15;
        public string User { get; set; }
        public string Pass { get; set; }
        public string Token { get; set; }
        public int UserId { get; set; }
        public string UserIp { get; set; }
        public string UserHostName { get; set; }
        public UserInfo(string user, string pass)
        {
            User = user;
            Pass = pass;
            UserId = 0;
            var randomBytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomBytes);
            }
            // Clearing the sign bit keeps the number in 0 to int.MaxValue; for example, bytes
            // reading as -5 (0xFFFFFFFB) become 0x7FFFFFFB, which is 2147483643.
            var guid = BitConverter.ToInt32(randomBytes, 0) & int.MaxValue;
            Token = Cryptor_AES.Enc(user + pass + guid.ToString());
            _sessionStart = DateTime.Now;
        }
        public bool CheckToken(string token)
        {
            if (Token == token)
            { 
               return (DateTime.Now - _sessionStart).TotalMinutes < SESSION_MINUTES_LENGTH;               
            }
            return false;
        }
        public void UpdateHostName()
        {
            try
            {
                // UserIp must be set first; a null or invalid address or a failed lookup is caught
                // and leaves UserHostName unchanged.
                var performedHost = Dns.GetHostEntry(this.UserIp);

                UserHostName = performedHost?.HostName;
            }
            catch 
            {

            }            
        }
    }
}
