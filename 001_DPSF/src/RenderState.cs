using System;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
	/// <summary>
	/// The device settings a particle system draws with. Systems change it in SetRenderState;
	/// the library turns it into MonoGame's BlendState, DepthStencilState and RasterizerState.
	/// </summary>
	public class RenderState
	{
		public bool AlphaBlendEnable;
		public Blend SourceBlend;
		public Blend DestinationBlend;
		public BlendFunction BlendFunction;
		public bool DepthBufferEnable;
		public bool DepthBufferWriteEnable;
		public CullMode CullMode;

		internal BlendState ToBlendState()
		{
			if (!AlphaBlendEnable)
				return BlendState.Opaque;
			return new BlendState
			{
				ColorSourceBlend = SourceBlend,
				AlphaSourceBlend = SourceBlend,
				ColorDestinationBlend = DestinationBlend,
				AlphaDestinationBlend = DestinationBlend,
				ColorBlendFunction = BlendFunction,
				AlphaBlendFunction = BlendFunction
			};
		}

		internal DepthStencilState ToDepthStencilState()
		{
			return new DepthStencilState { DepthBufferEnable = DepthBufferEnable, DepthBufferWriteEnable = DepthBufferWriteEnable };
		}

		internal RasterizerState ToRasterizerState()
		{
			return new RasterizerState { CullMode = CullMode };
		}
	}
}
