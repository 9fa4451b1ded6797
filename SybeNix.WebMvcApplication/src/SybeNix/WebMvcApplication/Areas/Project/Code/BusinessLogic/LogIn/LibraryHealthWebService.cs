/*
 * Implements authenticator-app second factors for local project users with time-based one-time
 * passwords (HMAC-SHA1, 30-second steps, six digits). ProjectAuthenticatorCode turns the secret
 * into a base32 setup key and matches codes within one step of now. ProjectLocalFactorService
 * enrolls, verifies and removes a factor through ProjectLocalFactorStore, keeping the seed
 * protected per project and user. Each accepted code raises the stored last step so it cannot be
 * reused, and each recovery code is removed once used.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.DataProtection;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LogIn;
internal static class ProjectAuthenticatorCode
{
 const string Base32Alphabet="ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
 /// <summary>
 /// Bits are packed most significant first into 5-bit groups, and a leftover group is zero-padded
 /// on the right; for example, 20 bytes give 160 bits and exactly 32 characters.
 /// </summary>
 internal static string GetSetupKey(ReadOnlySpan<byte> secret) { var builder=new StringBuilder((secret.Length*8+4)/5); int bits=0,value=0; foreach(byte current in secret){value=(value<<8)|current;bits+=8;while(bits>=5){bits-=5;builder.Append(Base32Alphabet[(value>>bits)&31]);}} if(bits>0)builder.Append(Base32Alphabet[(value<<(5-bits))&31]); return builder.ToString();}
 /// <summary>
 /// Steps from current-1 to current+1 are compared in constant time, and the latest match above
 /// lastStep is kept. Null therefore means either no match or only an already-used step.
 /// </summary>
 internal static long? MatchNextStep(ReadOnlySpan<byte> secret,string? code,DateTimeOffset now,long lastStep){if(code is not {Length:6}||!code.All(char.IsAsciiDigit))return null;Span<byte> expected=stackalloc byte[6];Encoding.ASCII.GetBytes(code,expected);long currentStep=now.ToUnixTimeSeconds()/30;long? matched=null;for(long step=Math.Max(0,currentStep-1);step<=currentStep+1;step++)if(CryptographicOperations.FixedTimeEquals(expected,Compute(secret,step))&&step>lastStep)matched=step;return matched;}
 /// <summary>
 /// This is RFC 4226 dynamic truncation: the low four bits of the last hash byte pick an offset,
 /// and the four bytes there form a 31-bit number that is reduced modulo 1000000 and zero-padded to
 /// six ASCII digits.
 /// </summary>
 static byte[] Compute(ReadOnlySpan<byte> secret,long step){Span<byte> counter=stackalloc byte[8];System.Buffers.Binary.BinaryPrimitives.WriteInt64BigEndian(counter,step);Span<byte> hash=stackalloc byte[20];HMACSHA1.HashData(secret,counter,hash);int offset=hash[^1]&15;var truncated=(System.Buffers.Binary.BinaryPrimitives.ReadUInt32BigEndian(hash[offset..])&0x7fffffff)%1000000;return Encoding.ASCII.GetBytes(truncated.ToString("D6",System.Globalization.CultureInfo.InvariantCulture));}
}
internal sealed class ProjectLocalFactorService
{
 SybeNix.Runtime.Code.BusinessLogic.Projects.Project project; IDataProtectionProvider protection; TimeProvider clock; public ProjectLocalFactorService(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,IDataProtectionProvider protection,TimeProvider clock){this.project=project;this.protection=protection;this.clock=clock;store=new(this.project);}
 readonly ProjectLocalFactorStore store;
 internal static bool CanManage(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,User user) => !project.Settings.IsUserManagementDisabled&&user is not null&&!user.IsNull&&!user.IsLdapUser&&user.IsActive&&user.UniqueID!=Guid.Empty&&user.HasLocalPassword;
 internal bool IsEnrolled(Guid userKey) => store.Read(userKey) is not null;
 /// <summary>
 /// The new code must match the new seed, and lastStep -1 accepts any step. Replacing an existing
 /// factor also needs a valid current code, and expectedEnrolled rejects a changed enrollment
 /// state. On success it returns ten clear-text 32-hex-digit recovery codes, storing only their
 /// hashes; on any failure it returns null.
 /// </summary>
 internal string[]? TryConfirmEnrollment(Guid userKey,byte[] newSeed,string newCode,string? currentCode=null,bool? expectedEnrolled=null){var now=clock.GetUtcNow();if(ProjectAuthenticatorCode.MatchNextStep(newSeed,newCode,now,-1) is not long step)return null;var current=store.Read(userKey);if(expectedEnrolled.HasValue&&(current is not null)!=expectedEnrolled.Value)return null;if(current is not null&&Verify(userKey,current,currentCode,now)is null)return null;var codes=Enumerable.Range(0,10).Select(_=>Convert.ToHexString(RandomNumberGenerator.GetBytes(16))).ToArray();var hashes=string.Join(',',codes.Select(code=>Convert.ToHexString(HashRecoveryCode(code))));var protectedSeed=Convert.ToBase64String(Protector(userKey).Protect(newSeed));var saved=current is null?store.TryEnroll(userKey,protectedSeed,step,hashes):store.TryReplace(userKey,current,protectedSeed,step,hashes);return saved?codes:null;}
 internal bool TryConsume(Guid userKey,string? code){var state=store.Read(userKey);var updated=state is null?null:Verify(userKey,state,code,clock.GetUtcNow());return updated is not null&&store.TryReplace(userKey,state!,state!.ProtectedSeed,updated.LastStep,updated.RecoveryHashes);}
 internal bool TryDisable(Guid userKey,string? code){var state=store.Read(userKey);return state is not null&&Verify(userKey,state,code,clock.GetUtcNow())is not null&&store.TryRemove(userKey,state);}
 ProjectLocalFactorState? Verify(Guid userKey,ProjectLocalFactorState original,string? code,DateTimeOffset now)
 {code=code?.Trim();
  if(code is {Length:6} && code.All(char.IsAsciiDigit))
  {var seed=Protector(userKey).Unprotect(Convert.FromBase64String(original.ProtectedSeed));try{var matched=ProjectAuthenticatorCode.MatchNextStep(seed,code,now,original.LastStep);return matched is null?null:original with{LastStep=matched.Value};}finally{CryptographicOperations.ZeroMemory(seed);}}
  if(code is not {Length:32} || !code.All(char.IsAsciiHexDigit))return null;
 // A recovery code is hashed with SHA-256 over its decoded bytes and compared with each stored
 // hash. The match is removed by index from the returned state, so the code works once.
 var hash=HashRecoveryCode(code);foreach(var(value,index) in original.RecoveryHashes.Split(',',StringSplitOptions.RemoveEmptyEntries).Select((value,index)=>(value,index)))if(CryptographicOperations.FixedTimeEquals(hash,Convert.FromHexString(value)))return original with{RecoveryHashes=string.Join(',',original.RecoveryHashes.Split(',',StringSplitOptions.RemoveEmptyEntries).Where((_,i)=>i!=index))};return null;
 }
 static byte[] HashRecoveryCode(string code) => SHA256.HashData(Convert.FromHexString(code));
  /// <summary>
  /// The purpose strings include the project and user keys, so a seed protected for one user or
  /// project does not unprotect for another.
  /// </summary>
  IDataProtector Protector(Guid userKey) => protection.CreateProtector("SybeNix.ProjectLocalFactor.v1",project.UniqueIDAsString,userKey.ToString("D"));
}
