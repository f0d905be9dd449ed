/*
 * Client-side proxy that fetches the integrated image over a streaming WCF contract through the
 * Proxy base class. The port is fixed per instance in the constructor. The returned stream is
 * copied into a byte array sized from the reported length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RenlaVan.Interfaces.Dispose;
using RenlaVan.Interfaces.MultiPC;
using RenlaVan.Interfaces.RemoteGMSPlugin;
using RenlaVan.Interfaces.WCF;
using RenlaVan.Utilities.WCF;

namespace RenlaVan.Proxies
{
	public sealed class RemoteIntegratedImageProxy : Proxy<IRemoteIntegratedImageWCF>, IRemoteIntegratedImage
	{
		#region IRemoteCameraDeclaration

		protected sealed override string RawURI => WCFURI.RemoteIntegratedImageURI;
		protected sealed override int PortNumber { get; }

		protected sealed override bool StreamingMode => true;

		#endregion
		public RemoteIntegratedImageProxy(
			IDisposeStack disposeStack,
			IServerModel serverModel,
			int portNumber,
			bool recoverRemoteCall,
			bool rethrowExceptionOnRemoteCall)
			: base(disposeStack, serverModel, recoverRemoteCall, rethrowExceptionOnRemoteCall)
		{
			PortNumber = portNumber;
		}

		byte[] IRemoteIntegratedImage.GetIntegratedImage()
		{
			IntegratedImageStreamDetails resultData =
				DoRemoteCall(channel => channel.GetIntegratedImageStream());

			// A null result and a missing stream both yield an empty array rather than null.
			if (resultData?.Stream == null)
				return Array.Empty<byte>();

			// A MemoryStream over a fixed array cannot grow: a stream longer than Size throws
			// during CopyTo, and a shorter one leaves the tail of the array zero.
			byte[] result = new byte[resultData.Size];
			// Both the remote stream and the MemoryStream are disposed once the copy ends or
			// throws.
			using (resultData.Stream)
			using (MemoryStream ms = new MemoryStream(result))
				resultData.Stream.CopyTo(ms);
			return result;
		}
	}
}
