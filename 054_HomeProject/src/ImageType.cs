/*
 * Numbers the icons the project tree shows; the integer value serves as a node's image index, as
 * Node uses it with ImageIndex, and each StringValue names an image resource path for that icon.
 */
using System;
using Home.Core.Attributes;

namespace Home.Project
{
	[Serializable]
	public enum ImageType
	{
		[StringValue("Home.Project.View.Resources.folder.png")]
		Folder = 0,
		[StringValue("Home.Project.View.Resources.brick.png")]
		Object = 1,
		[StringValue("Home.Project.View.Resources.scene.png")]
		Scene = 2,
		[StringValue("Home.Project.View.Resources.stop.png")]
		Dirty= 3,
		[StringValue("Home.Project.View.Resources.document.png")]
		Document = 4,
		[StringValue("Home.Project.View.Resources.alarm.png")]
		Broken = 5,
		/// <summary>
		/// Resources shares the folder image with Folder but keeps its own index.
		/// </summary>
		[StringValue("Home.Project.View.Resources.folder.png")]
		Resources = 6,
		[StringValue("Home.Project.View.Resources.bricks.png")]
		Project = 7,
		[StringValue("Home.Project.View.Resources.new.png")]
		New = 8,
		[StringValue("Home.Project.View.Resources.package.png")]
		Package = 9,
		[StringValue("Home.Project.View.Resources.dynamite.png")]
		CouldntLoad = 10


	}
}
