/*
 * Keeps one material per shader name, creating it on the first request and returning the same one
 * afterwards. Dispose destroys every cached material through GraphicsUtils and empties the cache,
 * after which Get builds new ones.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.PostProcessing
{
    public sealed class MaterialFactory : IDisposable
    {
        Dictionary<string, Material> m_Materials;

        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        public Material Get(string shaderName)
        {
            Material material;

            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);
                // Throws instead of caching a material for a shader that cannot be found.
                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                // The name uses the last path segment, so "Hidden/Example" becomes "PostFX -
                // Example"; DontSave keeps the material out of saved scenes.
                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        public void Dispose()
        {
            var enm = m_Materials.GetEnumerator();

            while (enm.MoveNext())
            {
                var mat = enm.Current.Value;
                GraphicsUtils.Destroy(mat);
            }

            // Emptied after destruction, so a later Get cannot return a destroyed material.
            m_Materials.Clear();
        }
    }
}
