using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
	/// <summary>
	/// A dummy graphics device service that supplies a GraphicsDevice to code that asks for an IGraphicsDeviceService,
	/// such as content loading. It returns itself for any requested service type.
	/// </summary>
	[Serializable]
	class DummyService : IServiceProvider, IGraphicsDeviceService 
	{
		/// <summary>
		/// Creates this dummy service
		/// </summary>
		/// <param name="cGraphicsDevice">The GraphicsDevice to use</param>
		public DummyService(GraphicsDevice cGraphicsDevice)
		{
			//Set the graphics device
			this.GraphicsDevice = cGraphicsDevice;
		}
		
		/// <summary>
		/// Gets a service
		/// </summary>
		/// <param name="cType">The type of service to get</param>
		/// <returns>The service</returns>
		public object GetService(Type cType)
		{
			// Every type gets this same object, so a lookup for any service other than
			// IGraphicsDeviceService still returns non-null. A caller that casts the result to an
			// unrelated interface will throw instead of seeing null.
			return this;
		}
		
		/// <summary>
		/// Raised when the device is being disposed
		/// </summary>
		public event EventHandler<EventArgs> DeviceDisposing;
		
		//These empty events are required by the interface
		public event EventHandler<EventArgs> DeviceReset;
		/// <summary>
		/// This class never raises these events, so listeners are not told of a device reset or
		/// recreation.
		/// </summary>
		public event EventHandler<EventArgs> DeviceResetting;
		public event EventHandler<EventArgs> DeviceCreated;

		/// <summary>
		/// The graphics device
		/// </summary>
		public GraphicsDevice GraphicsDevice { get; set; }
	}
}
