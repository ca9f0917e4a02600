/*
 * Applies screen-space distortion to a frame that has already been drawn. Draw copies the back
 * buffer into sceneMap and clears it. It then renders each moving Distorter's model with its
 * distortion technique, so that the back buffer holds only a distortion map. That map is copied
 * into distortionMap and bound to texture slot 1, and sceneMap is redrawn full-screen through the
 * Distort effect. The component must therefore draw after the scene. View is never assigned here,
 * while Projection is built once in LoadContent. AddBlast adds distorters, reusing a slot whose
 * Position is zero, and Update advances every distorter.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpacePirates
{
	public class DistortionComponent : Microsoft.Xna.Framework.DrawableGameComponent
	{
		/// <summary>
		/// Member names double as technique names in each model effect, because Draw looks them up
		/// by ToString. Their order also indexes the friendly-name table, so renaming or reordering
		/// members breaks both lookups.
		/// </summary>
		public enum DistortionTechnique
		{
			DisplacementMapped,
			HeatHaze,
			PullIn,
			ZeroDisplacement
		};

		public List<Distorter> Distorters = new List<Distorter>();

		SpriteBatch spriteBatch;

		Texture2D sceneMap;
		Texture2D distortionMap;
		Color[] backBufferData;

		Effect distortEffect;

		EffectTechnique distortTechnique;
		EffectTechnique distortBlurTechnique;

		/// <summary>
		/// Used as theta in ComputeGaussian.
		/// </summary>
		const float blurAmount = 2;

		public Matrix View;
		public Matrix Projection;
		/// <summary>
		/// When true, Draw skips both back-buffer copies and the final pass, which leaves the raw
		/// distortion map on screen.
		/// </summary>
		public bool ShowDistortionMap;

		public DistortionComponent(Game game)
			: base(game)
		{
		}

		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(GraphicsDevice);
			distortEffect = Game.Content.Load<Effect>("Distort");

			distortTechnique = distortEffect.Techniques["Distort"];
			distortBlurTechnique = distortEffect.Techniques["DistortBlur"];

			Viewport viewport = GraphicsDevice.Viewport;

			float aspectRatio = (float)viewport.Width / viewport.Height;

			// Field of view of 1 radian (about 57 degrees), near plane 1 and far plane 10000.
			Projection = Matrix.CreatePerspectiveFieldOfView(1, aspectRatio, 1, 10000);

			PresentationParameters pp =	GraphicsDevice.PresentationParameters;

			int windowWidth = pp.BackBufferWidth;
			int windowHeight = pp.BackBufferHeight;
			SurfaceFormat format = pp.BackBufferFormat;

			// Both resolve targets match the back buffer size and format, because
			// GetBackBufferData copies the whole back buffer.
			sceneMap = new Texture2D(GraphicsDevice, windowWidth, windowHeight, false, format);

			distortionMap = new Texture2D(GraphicsDevice, windowWidth,windowHeight, false, format);
			backBufferData = new Color[windowWidth * windowHeight];

			// The base offset is one texel on each axis; SetBlurEffectParameters scales it for
			// each sample.
			SetBlurEffectParameters(1.0f / windowWidth, 1.0f / windowHeight);
		}


		protected override void UnloadContent()
		{
			spriteBatch = null;
			distortEffect = null;
			distortTechnique = null;
			distortBlurTechnique = null;


			if (sceneMap != null)
			{
				sceneMap.Dispose();
				sceneMap = null;
			}

			if (distortionMap != null)
			{
				distortionMap.Dispose();
				distortionMap = null;
			}
		}

		public void AddBlast(Vector3 position, Vector3 velocity, Model model, float size)
		{
			Distorter newDistort = new Distorter();
			newDistort.Position = position;
			newDistort.Velocity = velocity;
			newDistort.Scale = size;
			newDistort.Born = DateTime.Now;
			newDistort.ModelName = "Cylinder";
			// World is a fixed scale of 200. The position and the size are kept in their own
			// fields.
			newDistort.World = Matrix.CreateScale(200);
			newDistort.Model = model;
			newDistort.Technique = DistortionTechnique.HeatHaze;
			newDistort.DistortionScale = 0.125f;
			newDistort.DistortionBlur = false;

			// The scan keeps the last index whose Position is zero. The list grows only when no
			// such slot exists.
			int AvailableSlot = -1;
			int i = -1;
			foreach (Distorter d in Distorters)
			{
				i++;
				if (d.Position == Vector3.Zero)
					AvailableSlot = i;
			}
			if (AvailableSlot == -1)
			{
				Distorters.Add(newDistort);
			}
			else
			{
				Distorters[AvailableSlot] = newDistort;
			}

		}

		public override void Update(GameTime gameTime)
		{
			foreach (Distorter d in Distorters)
			{
				d.Update(gameTime);
			}

			base.Update(gameTime);

		}

		public override void Draw(GameTime gameTime)
		{
			if (!ShowDistortionMap)
			{
				// Resolve the scene into a texture, so we can
				// use it as an input while drawing the distortion.
				GraphicsDevice.GetBackBufferData(backBufferData);
				sceneMap.SetData(backBufferData);
			}

			// A transparent background makes the map hold only what the distorters draw.
			GraphicsDevice.Clear(Color.Transparent);

			foreach (Distorter d in Distorters)
			{
				// Null entries and distorters with zero velocity are skipped.
				if (d != null && d.Velocity != Vector3.Zero)
				{
					Matrix wvMatrix = d.World * View;

					Matrix[] transforms = new Matrix[d.Model.Bones.Count];
					d.Model.CopyAbsoluteBoneTransformsTo(transforms);


					GraphicsDevice.DepthStencilState = DepthStencilState.Default;

					foreach (ModelMesh mesh in d.Model.Meshes)
					{
						Matrix wv = transforms[mesh.ParentBone.Index] * wvMatrix;

						foreach (Effect effect in mesh.Effects)
						{
							// Each mesh effect must have a technique named exactly like the enum
							// member.
							effect.CurrentTechnique = effect.Techniques[d.Technique.ToString()];

							effect.Parameters["WorldView"].SetValue(wv);
							effect.Parameters["WorldViewProjection"].SetValue(wv * Projection);
							effect.Parameters["DistortionScale"].SetValue(d.DistortionScale);
							effect.Parameters["Time"].SetValue((float)gameTime.TotalGameTime.TotalSeconds);
						}

						mesh.Draw();
					}
				}
			}

			if (!ShowDistortionMap)
			{
				// This second copy captures the distortion map that was just drawn into the back
				// buffer.
				GraphicsDevice.GetBackBufferData(backBufferData);
				distortionMap.SetData(backBufferData);
				// The map is bound to slot 1, since SpriteBatch binds sceneMap to slot 0 when it
				// draws the quad.
				GraphicsDevice.Textures[1] = distortionMap;

				Viewport viewport = GraphicsDevice.Viewport;

				// Draw the distortion effect.
				distortEffect.CurrentTechnique = distortTechnique;

				DrawFullscreenQuad(sceneMap, viewport.Width, viewport.Height, distortEffect);

			}


		}


		void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect)
		{
			// Immediate mode with the effect given to Begin applies its pass to the sprite draw.
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, effect);

			// Opaque blending replaces the distortion map on the back buffer with the final image.
			spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);

			spriteBatch.End();
		}

		void SetBlurEffectParameters(float dx, float dy)
		{
			EffectParameter weightsParameter, offsetsParameter;

			weightsParameter = distortEffect.Parameters["SampleWeights"];
			offsetsParameter = distortEffect.Parameters["SampleOffsets"];

			// The count comes from the shader's array size. An odd count fills every slot: for
			// example, 15 gives a centre sample plus seven pairs at offsets of ±1.5, ±3.5 and so
			// on up to ±13.5 texels.
			int sampleCount = weightsParameter.Elements.Count;

			float[] sampleWeights = new float[sampleCount];
			Vector2[] sampleOffsets = new Vector2[sampleCount];

			sampleWeights[0] = ComputeGaussian(0);
			sampleOffsets[0] = new Vector2(0);

			float totalWeights = sampleWeights[0];

			for (int i = 0; i < sampleCount / 2; i++)
			{
				float weight = ComputeGaussian(i + 1);

				sampleWeights[i * 2 + 1] = weight;
				sampleWeights[i * 2 + 2] = weight;

				totalWeights += weight * 2;

				float sampleOffset = i * 2 + 1.5f;

				Vector2 delta = new Vector2(dx, dy) * sampleOffset;

				sampleOffsets[i * 2 + 1] = delta;
				sampleOffsets[i * 2 + 2] = -delta;
			}

			// Dividing by the total makes the weights sum to 1, so the blur keeps overall
			// brightness.
			for (int i = 0; i < sampleWeights.Length; i++)
			{
				sampleWeights[i] /= totalWeights;
			}

			weightsParameter.SetValue(sampleWeights);
			offsetsParameter.SetValue(sampleOffsets);
		}

		static float ComputeGaussian(float n)
		{
			// With theta 2, n=0 gives about 0.282 and n=1 about 0.249, before normalisation.
			float theta = blurAmount;

			return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) *
						   Math.Exp(-(n * n) / (2 * theta * theta)));
		}

		static readonly string[] distortionTechniqueFriendlyNames =
		{
			"Displacement-Mapped",
			"Heat-Haze",
			"Pull-In",
			"Zero Displacement"
		};

		public static string GetDistortionTechniqueFriendlyName(DistortionTechnique technique)
		{
			// The array order must match the enum declaration.
			return distortionTechniqueFriendlyNames[(int)technique];
		}
	}
	}
