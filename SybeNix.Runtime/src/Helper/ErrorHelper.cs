/*
 * Picks a display message: null gives null, and an SMTP exception with an inner exception yields
 * the inner message.
 */
using System;
using System.Net.Mail;

namespace SybeNix.Runtime.Code.Helper;

public static class ErrorHelper
{
	public static string MakeIntelligentMessage(Exception error) =>
		error switch
		{
			null => null,
			SmtpException _ when error.InnerException is not null => error.InnerException.Message,
			_ => error.Message
		};
}
