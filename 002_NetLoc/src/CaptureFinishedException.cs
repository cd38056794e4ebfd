/*
 * An application exception that carries no message or data and is built with no arguments.
 */
using System;
using System.Web;
using System.Web.Services;

namespace NetLoc
{
	public class CaptureFinishedException: ApplicationException
	{
		public CaptureFinishedException()
		{
		}
	}
}
